using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using CsiApi;
using DevExpress.Xpo;
using DevExpress.Xpo.DB;
using DevExpress.XtraGrid;
using GALNOREL.ClientData.DataAccess.Model;
using Newtonsoft.Json.Linq;
using Xunit;

// The tests share XpoDefault.DataLayer and the display, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GALNOREL.ClientData.Tests
{
    internal static class TestSupport
    {
        /// <summary>
        /// A new, empty database with the given accounts saved, as (user name, site URL, password).
        /// </summary>
        public static void NewDatabase(params string[][] accounts)
        {
            XpoDefault.DataLayer = XpoDefault.GetDataLayer("", AutoCreateOption.DatabaseAndSchema);
            using (var uow = new UnitOfWork())
            {
                foreach (var account in accounts)
                {
                    new UserAccount(uow) { UserName = account[0], SiteUrl = account[1], Password = account[2] };
                }
                uow.CommitChanges();
            }
        }

        public static List<T> Saved<T>() where T : XPObject
        {
            return new Session().Query<T>().ToList();
        }

        /// <summary>
        /// Shows the form on this thread, which then runs what the UI posts (an awaited
        /// continuation) while PumpUntil pumps. Mono's WinForms context would post to the thread
        /// of the first test that made one.
        /// </summary>
        public static Form Show(Form form)
        {
            form.Show();
            Application.DoEvents();
            SynchronizationContext.SetSynchronizationContext(Posted);
            return form;
        }

        private static readonly PostedContext Posted = new PostedContext();

        private class PostedContext : SynchronizationContext
        {
            public readonly ConcurrentQueue<Action> Queue = new ConcurrentQueue<Action>();

            public override void Post(SendOrPostCallback callback, object state)
            {
                Queue.Enqueue(() => callback(state));
            }
        }

        public static T Find<T>(Control root, Func<T, bool> match = null) where T : Control
        {
            return root.Controls.Cast<Control>()
                .Select(control => control is T found && (match == null || match(found)) ? found : Find(control, match))
                .FirstOrDefault(found => found != null);
        }

        public static void PumpUntil(Func<bool> condition)
        {
            var end = DateTime.Now.AddSeconds(60);
            while (!condition())
            {
                Assert.True(DateTime.Now < end, "timed out");
                Application.DoEvents();
                while (Posted.Queue.TryDequeue(out var posted))
                {
                    posted();
                }
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// Clicks the given button of the next message box that opens, as a user would.
        /// </summary>
        public static void AnswerMessageBox(string answer)
        {
            var timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (sender, e) =>
            {
                var button = Application.OpenForms.Cast<Form>().Select(form => Find<Button>(form, b => b.Text.Replace("&", "") == answer))
                    .FirstOrDefault(found => found != null);
                if (button != null)
                {
                    timer.Dispose();
                    button.PerformClick();
                }
            };
            timer.Start();
        }

        /// <summary>
        /// The CSI API stand-in on a free loopback port; returns its site URL.
        /// </summary>
        public static string StartCsiApi(JObject data, out CsiApiServer server)
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            server = new CsiApiServer(data);
            server.Start(port);
            return $"http://127.0.0.1:{port}";
        }
    }

    /// <summary>
    /// The accounts grid in a shown window, driven through its rows, navigator and edit form.
    /// </summary>
    internal class GridDriver
    {
        public GridDriver(Control host)
        {
            Grid = TestSupport.Find<GridControl>(host);
            Rows = TestSupport.Find<DataGridView>(Grid);
        }

        public GridControl Grid { get; }
        public DataGridView Rows { get; }
        public TableLayoutPanel EditForm => TestSupport.Find<TableLayoutPanel>(Grid);

        public string Cell(int row, string header)
        {
            return Rows.Rows[row].Cells.Cast<DataGridViewCell>().Single(cell => cell.OwningColumn.HeaderText == header).FormattedValue?.ToString();
        }

        public void Select(int row)
        {
            Rows.CurrentCell = Rows.Rows[row].Cells[0];
            Application.DoEvents();
        }

        public void Click(string navigatorButton)
        {
            ((Button)Grid.EmbeddedNavigator.Controls[navigatorButton]).PerformClick();
            Application.DoEvents();
        }

        /// <summary>
        /// Types the texts into the open edit form's boxes, by field name, and clicks Update.
        /// </summary>
        public void Update(params string[] fieldsAndTexts)
        {
            for (var i = 0; i < fieldsAndTexts.Length; i += 2)
            {
                EditForm.Controls[fieldsAndTexts[i]].Text = fieldsAndTexts[i + 1];
            }
            TestSupport.Find<Button>(EditForm, b => b.Text == "Update").PerformClick();
            Application.DoEvents();
        }

        public string ErrorText => EditForm.Controls["ErrorText"].Text;
    }
}
