// Stand-in for the DevExpress grid view, its columns, edit form and row events, handing the work on
// to the DataGridView of its GridControl. Only the members the program calls.
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;

namespace DevExpress.XtraGrid.Views.Base
{
    public class BaseView : ISupportInitialize
    {
        /// <summary>
        /// Empty in this stub, so nothing is deferred; in DevExpress, BeginInit and EndInit bracket
        /// initialization so that the view's updates wait until EndInit.
        /// </summary>
        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }

    public delegate void ValidateRowEventHandler(object sender, ValidateRowEventArgs e);

    public class ValidateRowEventArgs : System.EventArgs
    {
        public ValidateRowEventArgs(object row)
        {
            Row = row;
        }

        public object Row { get; }
        public bool Valid { get; set; } = true;
        public string ErrorText { get; set; }
    }
}

namespace DevExpress.XtraGrid.Views.Grid
{
    public class GridView : BaseView
    {
        private TableLayoutPanel _editForm;

        public GridColumnCollection Columns { get; } = new GridColumnCollection();
        public DrawFocusRectStyle FocusRectStyle { get; set; }
        public GridControl GridControl { get; set; }
        public string Name { get; set; }
        public GridOptionsBehavior OptionsBehavior { get; } = new GridOptionsBehavior();
        public GridOptionsDetail OptionsDetail { get; } = new GridOptionsDetail();
        public GridOptionsEditForm OptionsEditForm { get; } = new GridOptionsEditForm();
        public GridOptionsSelection OptionsSelection { get; } = new GridOptionsSelection();

        public event EditFormShowingEventHandler EditFormShowing;
        public event RowDeletingEventHandler RowDeleting;
        public event RowDeletedEventHandler RowDeleted;
        public event ValidateRowEventHandler ValidateRow;

        /// <summary>
        /// Repaints the grid, which reads the row values again.
        /// </summary>
        public void RefreshData()
        {
            GridControl.Grid.Invalidate();
        }

        internal void CreateGridColumns()
        {
            GridControl.Grid.Columns.Clear();
            foreach (var column in Columns.Where(c => c.Visible).OrderBy(c => c.VisibleIndex))
            {
                var gridColumn = new DataGridViewTextBoxColumn
                {
                    DataPropertyName = column.FieldName,
                    HeaderText = column.Caption ?? column.FieldName,
                    Width = column.Width,
                    MinimumWidth = System.Math.Max(column.MinWidth, 2)
                };
                // Only a DateTime display format reaches the cell style in this stub; DevExpress
                // also applies numeric and custom display formats.
                if (column.DisplayFormat.FormatType == FormatType.DateTime)
                {
                    gridColumn.DefaultCellStyle.Format = column.DisplayFormat.FormatString;
                }
                GridControl.Grid.Columns.Add(gridColumn);
            }
        }

        /// <summary>
        /// Opens a panel with a text box for each column shown in the grid or marked for the edit
        /// form, unless EditFormShowing refuses. Update writes the texts into the row and saves it
        /// once ValidateRow passes; Cancel discards the edit.
        /// </summary>
        internal void ShowEditForm()
        {
            var row = GridControl.Grid.CurrentRow?.DataBoundItem;
            if (row == null || _editForm != null)
            {
                return;
            }

            var showing = new EditFormShowingEventArgs();
            EditFormShowing?.Invoke(this, showing);
            if (!showing.Allow)
            {
                return;
            }

            (row as IEditableObject)?.BeginEdit();
            var form = new TableLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true, ColumnCount = 2 * OptionsEditForm.EditFormColumnCount };
            var properties = TypeDescriptor.GetProperties(row);
            var editors = new Dictionary<PropertyDescriptor, TextBox>();
            foreach (var column in Columns.Where(c => c.OptionsEditForm.Visible == DefaultBoolean.True ||
                c.Visible && c.OptionsEditForm.Visible != DefaultBoolean.False))
            {
                var property = properties[column.FieldName];
                // Every field gets a plain TextBox here, and ColumnEdit, ColumnSpan and
                // StartNewRow are ignored; DevExpress builds each edit-form editor from the
                // column's repository item and lays it out by those options.
                var editor = new TextBox { Name = column.FieldName, Text = property.GetValue(row)?.ToString(), Width = 200 };
                form.Controls.Add(new Label { Text = column.Caption ?? column.FieldName, AutoSize = true });
                form.Controls.Add(editor);
                editors[property] = editor;
            }

            var error = new Label { Name = "ErrorText", ForeColor = Color.Red, AutoSize = true };
            var update = new Button { Text = "Update" };
            var cancel = new Button { Text = "Cancel" };
            update.Click += (sender, e) =>
            {
                foreach (var editor in editors)
                {
                    editor.Key.SetValue(row, editor.Key.Converter.ConvertFromString(editor.Value.Text));
                }
                var validate = new ValidateRowEventArgs(row);
                ValidateRow?.Invoke(this, validate);
                if (!validate.Valid)
                {
                    error.Text = validate.ErrorText;
                    return;
                }
                (row as IEditableObject)?.EndEdit();
                CloseEditForm();
            };
            cancel.Click += (sender, e) =>
            {
                (row as IEditableObject)?.CancelEdit();
                CloseEditForm();
            };
            form.Controls.AddRange(new Control[] { update, cancel, error });

            _editForm = form;
            GridControl.Grid.Enabled = false;
            GridControl.Controls.Add(form);
        }

        private void CloseEditForm()
        {
            GridControl.Controls.Remove(_editForm);
            _editForm.Dispose();
            _editForm = null;
            GridControl.Grid.Enabled = true;
            RefreshData();
        }

        /// <summary>
        /// Removes the focused row from the data source unless RowDeleting cancels.
        /// </summary>
        internal void DeleteFocusedRow()
        {
            var row = GridControl.Grid.CurrentRow?.DataBoundItem;
            if (row == null || _editForm != null)
            {
                return;
            }

            var deleting = new RowDeletingEventArgs(row);
            RowDeleting?.Invoke(this, deleting);
            if (deleting.Cancel)
            {
                return;
            }

            ((IList)GridControl.DataSource).Remove(row);
            RowDeleted?.Invoke(this, new RowDeletedEventArgs(row));
        }
    }

    public class GridOptionsBehavior
    {
        public GridEditingMode EditingMode { get; set; }
    }

    public class GridOptionsDetail
    {
        public bool EnableMasterViewMode { get; set; } = true;
    }

    public class GridOptionsEditForm
    {
        public EditFormModifiedAction ActionOnModifiedRowChange { get; set; }
        public int EditFormColumnCount { get; set; } = 3;
        public DefaultBoolean ShowOnDoubleClick { get; set; }
        public DefaultBoolean ShowUpdateCancelPanel { get; set; }
    }

    public class GridOptionsSelection
    {
        public bool EnableAppearanceFocusedRow { get; set; } = true;
    }

    public enum GridEditingMode
    {
        Default,
        Inplace,
        EditForm
    }

    public enum EditFormModifiedAction
    {
        Default,
        Save,
        Cancel,
        Nothing
    }

    public enum DrawFocusRectStyle
    {
        Default,
        RowFocus,
        CellFocus,
        None
    }

    public delegate void EditFormShowingEventHandler(object sender, EditFormShowingEventArgs e);

    public class EditFormShowingEventArgs : System.EventArgs
    {
        public bool Allow { get; set; } = true;
    }
}

namespace DevExpress.XtraGrid.Columns
{
    public class GridColumn
    {
        public string Caption { get; set; }
        public string FieldName { get; set; }
        public int MinWidth { get; set; }
        public string Name { get; set; }
        public bool Visible { get; set; }
        public int VisibleIndex { get; set; }
        public int Width { get; set; } = 75;
        public RepositoryItem ColumnEdit { get; set; }
        public FormatInfo DisplayFormat { get; } = new FormatInfo();
        public OptionsColumnEditForm OptionsEditForm { get; } = new OptionsColumnEditForm();
    }

    public class OptionsColumnEditForm
    {
        public DefaultBoolean Visible { get; set; }
        public int ColumnSpan { get; set; }
        public bool StartNewRow { get; set; }
        public bool UseEditorColRowSpan { get; set; } = true;
    }

    public class GridColumnCollection : List<GridColumn>
    {
        public GridColumn this[string fieldName] => Find(column => column.FieldName == fieldName);
    }
}

namespace DevExpress.Data
{
    public delegate void RowDeletingEventHandler(object sender, RowDeletingEventArgs e);

    public delegate void RowDeletedEventHandler(object sender, RowDeletedEventArgs e);

    public class RowDeletingEventArgs : CancelEventArgs
    {
        public RowDeletingEventArgs(object row)
        {
            Row = row;
        }

        public object Row { get; }
    }

    public class RowDeletedEventArgs : System.EventArgs
    {
        public RowDeletedEventArgs(object row)
        {
            Row = row;
        }

        public object Row { get; }
    }
}

namespace DevExpress.Utils
{
    public enum DefaultBoolean
    {
        Default,
        True,
        False
    }

    public enum FormatType
    {
        None,
        Numeric,
        DateTime,
        Custom
    }

    public class FormatInfo
    {
        public string FormatString { get; set; }
        public FormatType FormatType { get; set; }
    }
}
