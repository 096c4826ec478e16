/*
 * Reads the SQL Server connection settings from a JSON file beside the executable and builds an
 * XPO connection string from them. It then installs the resulting data layer as the process-wide
 * default before the main form starts, so sessions created afterwards use that database.
 */
using System;
using System.IO;
using System.Windows.Forms;

using DevExpress.Xpo;
using DevExpress.Xpo.DB;
using Newtonsoft.Json;

using GALNOREL.ClientData.Model;

namespace GALNOREL.ClientData
{
    internal static class Program
    {
        /// <summary>
        /// Connects XPO to the database named in SqlConnectionInfo.json and opens the main window.
        /// </summary>
        [STAThread]
        private static void Main()
        {
            // A missing or malformed file throws here, before any window opens.
            var info = JsonConvert.DeserializeObject<SqlConnectionInfo>(
                File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SqlConnectionInfo.json")));
            // When ServerAuthentication is true, the user name and password go into the connection
            // string; when it is false, the two-argument overload builds a connection with Windows
            // integrated security.
            var connectionString = info.ServerAuthentication
                ? MSSqlConnectionProvider.GetConnectionString(info.Server, info.UserName, info.Password, info.Catalog)
                : MSSqlConnectionProvider.GetConnectionString(info.Server, info.Catalog);
            // DatabaseAndSchema lets XPO create the database and any missing tables when it first
            // connects.
            XpoDefault.DataLayer = XpoDefault.GetDataLayer(connectionString, AutoCreateOption.DatabaseAndSchema);

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainForm());
        }
    }
}
