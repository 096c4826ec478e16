using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

using GALNOREL.ClientData.DataAccess.Model;
using GALNOREL.ClientData.Model;
using GALNOREL.ClientData.Services.API;
using GALNOREL.Logging;

namespace GALNOREL.ClientData
{
    public partial class MainForm : Form
    {
        private CancellationTokenSource _cancellation;

        public MainForm()
        {
            InitializeComponent();
        }

        private void MainForm_Load(object sender, EventArgs e)
        {
            accountsControl.ReloadData();
        }

        /// <summary>
        /// The new account is filled in and saved through the grid's edit form.
        /// </summary>
        private void addButton_Click(object sender, EventArgs e)
        {
            accountsControl.Accounts.Add(new UserAccount(accountsControl.Accounts.Session));
        }

        /// <summary>
        /// Runs the device sync, then the device history sync, for each account in turn on worker
        /// threads, and appends each result.
        /// </summary>
        private async void syncButton_Click(object sender, EventArgs e)
        {
            accountsControl.DisableControls();
            SetRunning(true);
            _cancellation = new CancellationTokenSource();
            var taskToken = new TaskToken(_cancellation.Token, accountsControl.RefreshData);

            foreach (var account in accountsControl.Accounts.ToList())
            {
                account.Progress = 0;
                try
                {
                    var deviceApi = new DeviceApi(account, taskToken);
                    resultsTextBox.AppendText((await Task.Run(() => deviceApi.PerformSyncAsync())).ToString());
                    account.Progress = 50;

                    var deviceHistoryApi = new DeviceHistoryApi(account, taskToken);
                    resultsTextBox.AppendText((await Task.Run(() => deviceHistoryApi.PerformSyncAsync())).ToString());
                    account.Progress = 100;
                }
                catch (Exception ex)
                {
                    // An account the grid has not saved yet has no database row to sync.
                    Logger.Log.Error(ex);
                }
            }

            accountsControl.RefreshPersistentData();
            accountsControl.RefreshData();
            accountsControl.EnableControls();
            SetRunning(false);
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            _cancellation?.Cancel();
        }

        private void SetRunning(bool running)
        {
            addButton.Enabled = !running;
            syncButton.Enabled = !running;
            cancelButton.Enabled = running;
        }
    }
}
