// Stand-in for the DevExpress WinForms grid control and its embedded navigator: hands the work on
// to System.Windows.Forms.DataGridView. Only the members the program calls.
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;

namespace DevExpress.XtraGrid
{
    /// <summary>
    /// Shows its MainView's visible columns of DataSource, whole rows selected and read-only; rows
    /// are edited through the view's edit form.
    /// </summary>
    public class GridControl : Panel, ISupportInitialize
    {
        /// <summary>
        /// In this stub the grid is always read-only with whole-row selection, whatever the view's
        /// options, whereas a DevExpress grid allows in-place cell editing by default.
        /// </summary>
        internal readonly DataGridView Grid = new DataGridView
        {
            Dock = DockStyle.Fill,
            ReadOnly = true,
            SelectionMode = DataGridViewSelectionMode.FullRowSelect,
            MultiSelect = false,
            AllowUserToAddRows = false,
            AllowUserToDeleteRows = false,
            AutoGenerateColumns = false
        };

        public GridControl()
        {
            Controls.Add(Grid);
            Controls.Add(EmbeddedNavigator);
            Grid.CellDoubleClick += (sender, e) =>
            {
                if (e.RowIndex >= 0 && MainView is GridView view && view.OptionsBehavior.EditingMode == GridEditingMode.EditForm &&
                    view.OptionsEditForm.ShowOnDoubleClick != Utils.DefaultBoolean.False)
                {
                    view.ShowEditForm();
                }
            };
            EmbeddedNavigator.Buttons.Edit.Click += (sender, e) => (MainView as GridView)?.ShowEditForm();
            EmbeddedNavigator.Buttons.Remove.Click += (sender, e) => (MainView as GridView)?.DeleteFocusedRow();
        }

        public ControlNavigator EmbeddedNavigator { get; } = new ControlNavigator();

        /// <summary>
        /// In this stub the navigator shows until this is set to false, while in DevExpress it is
        /// hidden by default.
        /// </summary>
        public bool UseEmbeddedNavigator
        {
            get => EmbeddedNavigator.Visible;
            set => EmbeddedNavigator.Visible = value;
        }

        public BaseView MainView { get; set; }

        public List<BaseView> ViewCollection { get; } = new List<BaseView>();

        public List<RepositoryItem> RepositoryItems { get; } = new List<RepositoryItem>();

        public object DataSource
        {
            get => Grid.DataSource;
            set
            {
                (MainView as GridView)?.CreateGridColumns();
                Grid.DataSource = value;
            }
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }
}

namespace DevExpress.XtraEditors
{
    /// <summary>
    /// The grid's button bar. Disabling it disables every button.
    /// </summary>
    public class ControlNavigator : FlowLayoutPanel
    {
        public ControlNavigator()
        {
            Dock = DockStyle.Bottom;
            AutoSize = true;
            foreach (var field in typeof(NavigatorButtons).GetFields())
            {
                var button = new Button { Text = field.Name, Name = field.Name, AutoSize = true };
                field.SetValue(Buttons, button);
                Controls.Add(button);
            }
        }

        public NavigatorButtons Buttons { get; } = new NavigatorButtons();
    }

    public class NavigatorButtons
    {
        public Button First, PrevPage, Prev, Next, NextPage, Last, Append, Remove, Edit, EndEdit;
    }
}

namespace DevExpress.XtraEditors.Repository
{
    public class RepositoryItem
    {
    }

    public class RepositoryItemProgressBar : RepositoryItem
    {
        public int Minimum { get; set; }
        public int Maximum { get; set; } = 100;
    }
}
