/*
 * Runs device and device-history synchronisation against a local CsiApiServer serving a JObject:
 * one user with two devices and two history snapshots dated now. Each test gets a new database
 * with one account pointing at that server. Between syncs the tests edit the JObject to play out
 * new, renamed and old devices, a changed password and a restarted server. Results are read from
 * the Result string each sync returns and from the saved Device, DeviceHistory and History rows
 * and the DeviceLastId property value.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using CsiApi;
using DevExpress.Xpo;
using GALNOREL.ClientData.DataAccess.Model;
using GALNOREL.ClientData.Model;
using GALNOREL.ClientData.Services.API;
using Newtonsoft.Json.Linq;
using Xunit;

namespace GALNOREL.ClientData.Tests
{
    public class SyncTests : IDisposable
    {
        /// <summary>
        /// Written in the same yyyy-MM-dd HH:mm:ss form as the other dates in the served data, so
        /// the seeded devices and snapshots carry the current time.
        /// </summary>
        private static readonly string Today = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        private readonly JObject _data;
        private readonly JObject _alice;
        private readonly CsiApiServer _server;
        private readonly string _siteUrl;

        public SyncTests()
        {
            _alice = new JObject
            {
                ["username"] = "alice",
                ["password"] = "alice-secret",
                ["device"] = new JArray(Device(11, Today, "laptop"), Device(12, Today, "desktop")),
                ["device_history"] = new JArray(History(11, Today), History(12, Today))
            };
            _data = new JObject { ["users"] = new JArray(_alice) };
            _siteUrl = TestSupport.StartCsiApi(_data, out _server);
            TestSupport.NewDatabase(new[] { "alice", _siteUrl, "alice-secret" });
        }

        public void Dispose()
        {
            _server.Dispose();
        }

        private static JObject Device(int id, string updated, string host)
        {
            return new JObject { ["device_id"] = id, ["updated"] = updated, ["host"] = host, ["no_score"] = 90 };
        }

        private static JObject History(int id, string date)
        {
            return new JObject { ["device_id"] = id, ["date"] = date, ["score"] = 90, ["eol"] = 0, ["insecure"] = 1, ["patched"] = 9, ["total"] = 10 };
        }

        private static UserAccount Account()
        {
            // Single requires exactly one saved account, the one NewDatabase created; a new
            // Session is used for each sync.
            return new Session().Query<UserAccount>().Single();
        }

        private static string DeviceLastId()
        {
            return TestSupport.Saved<PropertyValue>().Single(x => x.Property == "DeviceLastId").Value;
        }

        [Fact]
        public void MainWindowSyncStoresDevicesAndHistoryAndShowsTheLastRun()
        {
            // Taken a second back so that last-run times stamped during this test compare strictly
            // later.
            var start = DateTime.Now.AddSeconds(-1);
            using (var form = TestSupport.Show(new MainForm()))
            {
                var sync = TestSupport.Find<Button>(form, b => b.Text == "Sync");
                sync.PerformClick();
                // The Sync button is expected to stay disabled while syncing, so waiting until it
                // is enabled again waits for the run to finish, with PumpUntil running the posted
                // continuations.
                TestSupport.PumpUntil(() => sync.Enabled);

                // Two successes are expected in the log box, matching the two last-run times
                // checked below.
                Assert.Equal(2, Regex.Matches(TestSupport.Find<TextBox>(form).Text, "Result : Success").Count);
                var saved = Account();
                Assert.True(saved.DeviceLastRun > start && saved.DeviceHistoryLastRun > start);
                var grid = new GridDriver(form);
                Assert.Equal("Success", grid.Cell(0, "Status"));
                Assert.Equal(saved.DeviceLastRun.ToString("g"), grid.Cell(0, "Device LastRun"));
                Assert.Equal(saved.DeviceHistoryLastRun.ToString("g"), grid.Cell(0, "Device History LastRun"));
            }
            Assert.Equal(new[] { 11, 12 }, TestSupport.Saved<Device>().Select(x => x.DeviceId).OrderBy(x => x));
            Assert.Equal(2, TestSupport.Saved<DeviceHistory>().Count);
        }

        [Fact]
        public async Task DeviceSyncStoresNewAndChangedDevicesWithoutDuplicates()
        {
            var first = await new DeviceApi(Account(), new TaskToken()).PerformSyncAsync();
            Assert.Equal("Success", first.Result);
            Assert.Equal(2, TestSupport.Saved<Device>().Count);
            // DeviceLastId is expected to hold the highest device id synced: 12 now, 13 after the
            // second sync.
            Assert.Equal("12", DeviceLastId());
            Assert.Equal("Success", TestSupport.Saved<History>().Single().Result);

            ((JArray)_alice["device"]).Add(Device(13, "2020-01-01 00:00:00", "old-server"));
            _alice["device"][0]["host"] = "laptop-renamed";
            var second = await new DeviceApi(Account(), new TaskToken()).PerformSyncAsync();

            Assert.Equal("Success", second.Result);
            var devices = TestSupport.Saved<Device>();
            Assert.Equal(new[] { 11, 12, 13 }, devices.Select(x => x.DeviceId).OrderBy(x => x));
            Assert.Equal("laptop-renamed", devices.Single(x => x.DeviceId == 11).Host);
            Assert.Equal("13", DeviceLastId());
        }

        [Fact]
        public async Task DeviceHistorySyncAddsNoSnapshotTwice()
        {
            await new DeviceHistoryApi(Account(), new TaskToken()).PerformSyncAsync();
            Assert.Equal(2, TestSupport.Saved<DeviceHistory>().Count);

            // The same two snapshots are served again; the count must stay at 2.
            var second = await new DeviceHistoryApi(Account(), new TaskToken()).PerformSyncAsync();

            Assert.Equal("Success", second.Result);
            Assert.Equal(2, TestSupport.Saved<DeviceHistory>().Count);
        }

        [Fact]
        public async Task SyncFailuresAreReportedAndStored()
        {
            _alice["password"] = "changed";
            var refused = await new DeviceApi(Account(), new TaskToken()).PerformSyncAsync();
            // A wrong password makes fetching the token fail, and that message is also saved as
            // the run's History result.
            Assert.StartsWith("Failed - Failed to get token for user:alice", refused.Result);
            Assert.Equal(refused.Result, TestSupport.Saved<History>().Single().Result);

            // A token the service no longer knows gives success: false.
            _alice["password"] = "alice-secret";
            var api = new DeviceHistoryApi(Account(), new TaskToken());
            // The token is fetched first, then the server is replaced on the same port by a fresh
            // one that no longer knows it.
            await api.GetToken();
            _server.Dispose();
            using (var restarted = new CsiApiServer(_data))
            {
                restarted.Start(new Uri(_siteUrl).Port);
                Assert.Equal("Failed - API returned with error code:1", (await api.PerformSyncAsync()).Result);
            }

            // A token already cancelled must fail the sync and leave no devices stored.
            var cancelled = await new DeviceApi(Account(), new TaskToken(new CancellationToken(true))).PerformSyncAsync();
            Assert.StartsWith("Failed - ", cancelled.Result);
            Assert.Empty(TestSupport.Saved<Device>());
        }
    }
}
