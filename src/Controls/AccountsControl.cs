/*
 * A WinForms user control that shows UserAccount records in a DevExpress grid bound to an XPO
 * collection, with editing done in the grid's edit form. ReloadData creates the session and the
 * Accounts collection that RefreshPersistentData walks. Row validation checks an added or edited
 * account and moves any typed password into the stored one. Deletion asks for confirmation, then
 * deletes the persistent object once the grid has removed the row. DisableControls and
 * EnableControls toggle a flag that blocks the edit form, and turn the navigator off and on.
 */
using System;
using System.Windows.Forms;

using DevExpress.Data;
using DevExpress.Xpo;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;

using GALNOREL.ClientData.DataAccess.Model;
using GALNOREL.ClientData.Properties;
using GALNOREL.ClientData.Services;
using GALNOREL.Logging;

namespace GALNOREL.ClientData.Controls
{
    public partial class AccountsControl : UserControl
    {
        private Session _session;
        /// <summary>
        /// Null until ReloadData first runs.
        /// </summary>
        public XPCollection<UserAccount> Accounts;
        /// <summary>
        /// Read by gridView_EditFormShowing, which refuses to open the edit form while this is
        /// false.
        /// </summary>
        private bool _isEnabled = true;

        public AccountsControl()
        {
            InitializeComponent();
        }

        public void ReloadData()
        {
            try
            {
                // Each reload binds the grid to a collection from a fresh session, disposing the
                // previous one. The Progress column gets a 0–100 bar, replacing the previous one.
                _session?.Dispose();
                _session = new Session();
                Accounts = new XPCollection<UserAccount>(_session);
                gridControl.DataSource = Accounts;
                var progressItem = new RepositoryItemProgressBar()
                {
                    Minimum = 0,
                    Maximum = 100
                };
                gridControl.RepositoryItems.Clear();
                gridControl.RepositoryItems.Add(progressItem);
                gridView.Columns["Progress"].ColumnEdit = progressItem;
            }
            catch (Exception ex)
            {
                Logger.Log.Error(ex);
            }
        }

        public void RefreshData()
        {
            // Invoke runs the refresh on the UI thread, so callers on worker threads can use this
            // method; the call blocks until the refresh finishes.
            this.Invoke(new Action(() =>
            {
                gridView.RefreshData();
            }));
        }

        public void RefreshPersistentData()
        {
            try
            {
                foreach (UserAccount record in Accounts)
                {
                    // Reload re-reads each object from the data store, so values changed elsewhere
                    // appear in the grid; an exception stops the loop at that record and is only
                    // logged.
                    record.Reload();
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Error(ex);
            }
        }

        public void DisableControls()
        {
            _isEnabled = false;
            gridControl.EmbeddedNavigator.Enabled = false;
        }

        public void EnableControls()
        {
            _isEnabled = true;
            gridControl.EmbeddedNavigator.Enabled = true;
        }

        private void gridView_ValidateRow(object sender, ValidateRowEventArgs e)
        {
            // The checks run in order and each one overwrites ErrorText, so only the last failing
            // check is shown: a row with a blank user name and a blank URL reports only
            // UserNameRequired.
            var row = (UserAccount)e.Row;

            if (row.Exist())
            {
                e.ErrorText = Resources.UserExist;
            }

            if (string.IsNullOrWhiteSpace(row.SiteUrl))
            {
                e.ErrorText = Resources.SiteUrlRequired;
            }

            if (string.IsNullOrWhiteSpace(row.UserName))
            {
                e.ErrorText = Resources.UserNameRequired;
            }

            if (!string.IsNullOrEmpty(e.ErrorText))
            {
                e.Valid = false;
            }

            // This runs whether or not the row passed: a non-empty UpdatePassword replaces
            // Password, and the edit field is always emptied afterwards.
            if (!string.IsNullOrEmpty(row.UpdatePassword))
            {
                row.Password = row.UpdatePassword;
            }

            row.UpdatePassword = string.Empty;
        }

        private void gridView_EditFormShowing(object sender, EditFormShowingEventArgs e)
        {
            if (!_isEnabled)
            {
                e.Allow = false;
            }
        }

        private void gridView_RowDeleting(object sender, RowDeletingEventArgs e)
        {
            var row = (UserAccount)e.Row;
            // Any answer other than Yes cancels the delete, so the row stays in the grid and
            // RowDeleted is not raised.
            var result = MessageBoxService.ShowQuestion("Do you want to delete " + row.UserName + "?", "GALNOREL Client Data");

            if (result != DialogResult.Yes)
            {
                e.Cancel = true;
                return;
            }
        }

        private void gridView_RowDeleted(object sender, RowDeletedEventArgs e)
        {
            // By this point the grid has already removed the row, and Delete then removes the
            // persistent object; any failure is shown to the user and logged.
            try
            {
                ((UserAccount)e.Row).Delete();
            }
            catch (Exception ex)
            {
                MessageBoxService.ShowError(ex.Message, "GALNOREL Client Data");
                Logger.Log.Error(ex);
            }
        }
    }
}
