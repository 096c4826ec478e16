/*
 * Synchronises device records from a remote API into the local XPO store for one user account.
 * PerformSyncAsync reads a stored "DeviceLastId" value. When that value parses as an integer, it
 * first pages through devices ordered by device_id descending, then returns the result of the base
 * sync. Each page is saved by SaveDataAsync in its own UnitOfWork, while the next page is fetched.
 * DeviceLastId, CurrentLastId and IsNewDataSynced carry state between these methods, and
 * SaveLastRun writes the highest id seen back into a PropertyValue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using DevExpress.Xpo;
using Newtonsoft.Json.Linq;
using GALNOREL.ClientData.DataAccess.Model;
using GALNOREL.ClientData.Model;

namespace GALNOREL.ClientData.Services.API
{
    class DeviceApi : BaseApi
    {
        #region Override Fields

        public override string ApiValue { get; } = "device";
        public override string ApiName { get; } = "Device";
        public override string SortValue { get; } = "&order_by={\"updated\":\"ASC\"}";
        /// <summary>
        /// Stays null when the user has never run (DeviceLastRun is MinValue); otherwise it is set
        /// in the constructor to a date-range query fragment.
        /// </summary>
        public override string DateValue { get; }

        /// <summary>
        /// DeviceLastId is the id stored by an earlier run. CurrentLastId is the highest id seen so
        /// far and only grows.
        /// </summary>
        public int DeviceLastId;
        public int CurrentLastId;
        /// <summary>
        /// Set by SaveDataAsync once a saved page holds an id below DeviceLastId. It ends paging
        /// and stops SaveLastRun from replacing the stored id.
        /// </summary>
        public bool IsNewDataSynced = false;
        #endregion Override Fields

        #region Constructor

        public DeviceApi(UserAccount user, TaskToken taskToken) : base(user, taskToken)
        {
            var toDate = DateTime.Now.AddDays(1).ToString("yyyy-MM-dd");
            if (user.DeviceLastRun != DateTime.MinValue)
            {
                // The window runs from one day before the last run through tomorrow, so records
                // updated around the last run are fetched again.
                DateValue = $"&from_date={user.DeviceLastRun.AddDays(-1):yyyy-MM-dd}&to_date={toDate}";
            }
        }

        #endregion Constructor

        #region Public Methods

        public override async Task<SyncResult> PerformSyncAsync()
        {
            History.API = ApiName;
            try
            {
                var devicePropertyValue = await Uow.Query<PropertyValue>().FirstOrDefaultAsync(x => x.Property == "DeviceLastId" && x.UserAccount.Oid == UowUserAccount.Oid);
                // A missing property or a non-numeric value makes TryParse fail, which skips the
                // new-device pass entirely.
                if (int.TryParse(devicePropertyValue?.Value, out DeviceLastId))
                {

                    // Starting from the stored id means an empty or older result leaves the stored
                    // value unchanged.
                    CurrentLastId = DeviceLastId;
                    await this.SyncNewDeviceAsync();
                    // The tracked PropertyValue is changed here and persisted by the commit in
                    // finally.
                    devicePropertyValue.Value = CurrentLastId.ToString();
                }
                return await base.PerformSyncAsync();
            }
            catch (Exception ex)
            {
                Logging.Logger.Log.Error($"{ex} {ex.InnerException?.Message}");
                History.Result = "Failed - " + ex.Message;
                // Failures are reported through History, Result and the status rather than
                // rethrown, so callers get a Result either way.
                Result.SetResult("Failed - " + ex.Message, ApiName);
                SetStatus("Failed", true);
                return Result;
            }
            finally
            {
                this.History.End = DateTime.Now;
                // Runs on success and on failure, so the end time and any DeviceLastId change are
                // committed even when the sync throws.
                await Uow.CommitChangesAsync();
            }
        }
        private async Task SyncNewDeviceAsync()
        {
            TaskToken.CancelToken.ThrowIfCancellationRequested();

            SetStatus("Getting token", true);

            var token = await GetToken();

            // Descending device_id order puts the newest devices first, so paging can stop as soon
            // as older ids appear.
            var baseUrl = $"/csi/api/?uid={token}&action=api&which={ApiValue}&order_by={{\"device_id\":\"DESC\"}}";

            var current = 1;

            SetStatus($"Syncing {ApiName}", true);
            var saveTask = Task.CompletedTask;

            try
            {
                while (true)
                {
                    TaskToken.CancelToken.ThrowIfCancellationRequested();

                    SetStatus($"Syncing {ApiName}, (New) {current}", false);
                    string url = $"{baseUrl}&result_per_page={Limit}&page={current}";

                    var request = new HttpRequestMessage(HttpMethod.Get, url);

                    var content = await MakeApiRequestAsync(request);

                    dynamic json = JsonService.Deserialize(content);

                    if (json.success == false)
                    {
                        throw new Exception($"API returned with error code:{json.error_code}");
                    }

                    var hasMore = (bool)json.has_more;

                    if ((int)json.data.total > 0)
                    {
                        // Waiting for the previous save before starting the next keeps at most one
                        // save running, which overlaps with fetching the following page.
                        await saveTask;
                        // saveLastRun is false, so this pass never moves DeviceLastRun.
                        saveTask = SaveDataAsync(json.data.rows, false);
                    }

                    // Stops on the last page, or once a finished save has flagged ids older than
                    // the stored one.
                    if (!hasMore || IsNewDataSynced)
                    {
                        break;
                    }

                    current++;
                }
            }
            finally
            {
                // Also awaited when a later page fails or is cancelled, so the save in flight
                // does not commit Uow at the same time as the caller's commit, and its errors
                // are not lost.
                await saveTask;
            }
        }

        /// <summary>
        /// Writes devices through a private UnitOfWork and commits it. It then optionally sets
        /// DeviceLastRun on the shared Uow and always commits that.
        /// </summary>
        public override async Task SaveDataAsync(dynamic data, bool saveLastRun = true)
        {
            DateTime date = DateTime.MinValue;
            using (var uow = new UnitOfWork())
            {
                List<Device> devices = new List<Device>();

                // The user is loaded into the local uow so that new devices reference an object
                // from the same session.
                var user = uow.Query<UserAccount>().First(x => x.Oid == this.User.Oid);

                foreach (var item in data)
                {
                    // A non-numeric device_id throws here and fails the whole page.
                    int deviceId = int.Parse(item.device_id.ToString());

                    // Devices are matched by id and owning user, so the same device_id under
                    // another account produces a separate record.
                    var device = await uow.Query<Device>().FirstOrDefaultAsync(x => x.DeviceId == deviceId && x.UserAccount.Oid == this.User.Oid);
                    device = device != null ? UpdateDevice(device, item) : CreateDevice(item, uow, user);

                    // Example: CurrentLastId 100 and a page with ids 105, 104 and 99 gives 105.
                    CurrentLastId = device.DeviceId > CurrentLastId ? device.DeviceId : CurrentLastId;

                    // Ends holding the Updated value of the last row in the page.
                    date = device.Updated;

                    devices.Add(device);
                }

                // Example: with DeviceLastId 100, a page holding 103, 101 and 98 sets the flag
                // because of 98.
                if (devices.Any(x => x.DeviceId < DeviceLastId))
                {
                    IsNewDataSynced = true;
                }

                await uow.CommitChangesAsync();
            }

            // Skipped for an empty page (date stays MinValue) or when the caller passes false.
            if (date != DateTime.MinValue && saveLastRun)
            {
                UowUserAccount.DeviceLastRun = date;
            }

            await Uow.CommitChangesAsync();
        }

        /// <summary>
        /// Always stamps DeviceLastRun with the current time and commits synchronously on the
        /// shared Uow.
        /// </summary>
        public override void SaveLastRun()
        {
            UowUserAccount.DeviceLastRun = DateTime.Now;

            // The stored id is replaced only when the new-device pass never reached ids below it.
            if (!IsNewDataSynced)
            {
                var deviceLastId = Uow.Query<PropertyValue>().FirstOrDefault(x => x.Property == "DeviceLastId" && x.UserAccount.Oid == UowUserAccount.Oid);

                // Creating the property when it is missing lets the next PerformSyncAsync find a
                // parseable value and run the new-device pass.
                if (deviceLastId == null)
                {
                    deviceLastId = new PropertyValue(Uow);
                    deviceLastId.Property = "DeviceLastId";
                    deviceLastId.UserAccount = UowUserAccount;
                }

                deviceLastId.Value = CurrentLastId.ToString();
            }

            Uow.CommitChanges();
        }

        #endregion Public Methods

        #region Private Methods
            
        /// <summary>
        /// Maps one API row onto a new Device in the given session, owned by the given user, using
        /// the IntParse, DateParse and StringParse helpers with the listed fallback arguments.
        /// </summary>
        private Device CreateDevice(dynamic item, Session uow, UserAccount user)
        {
            return new Device(uow)
            {
                UserAccount = user,
                //general
                DeviceId = int.Parse(item.device_id.ToString()),
                AccountId = IntParse(item.account_id, 0),
                Imported = DateParse(item.imported),
                Updated = DateParse(item.updated),
                LanGroup = StringParse(item.langroup),
                Host = StringParse(item.host),
                Queue = IntParse(item.queue_id),
                Insecure = IntParse(item.no_insecure),
                EOL = IntParse(item.no_eol),
                Patched = IntParse(item.no_patched),
                Total = IntParse(item.no_total),
                Score = IntParse(item.no_score, 0),
                Scans = IntParse(item.no_scans, 0),
                ScanType = IntParse(item.scan_type, 0),
                GroupId = IntParse(item.group_id),
                SoftwareInspectorId = IntParse(item.software_inspector_id, 21),
                SoftwareInspectorVersion = StringParse(item.software_inspector_version),
                Zombie = IntParse(item.no_zombie)
            };
        }

        /// <summary>
        /// Applies the same mapping as CreateDevice to an existing record but leaves DeviceId and
        /// UserAccount unchanged. Field changes here must be mirrored there.
        /// </summary>
        private Device UpdateDevice(Device device, dynamic item)
        {
            //general
            device.AccountId = IntParse(item.account_id, 0);
            device.Imported = DateParse(item.imported);
            device.Updated = DateParse(item.updated);
            device.LanGroup = StringParse(item.langroup);
            device.Host = StringParse(item.host);
            device.Queue = IntParse(item.queue_id);
            device.Insecure = IntParse(item.no_insecure);
            device.EOL = IntParse(item.no_eol);
            device.Patched = IntParse(item.no_patched);
            device.Total = IntParse(item.no_total);
            device.Score = IntParse(item.no_score, 0);
            device.Scans = IntParse(item.no_scans, 0);
            device.ScanType = IntParse(item.scan_type, 0);
            device.GroupId = IntParse(item.group_id);
            device.SoftwareInspectorId = IntParse(item.software_inspector_id, 21);
            device.SoftwareInspectorVersion = StringParse(item.software_inspector_version);
            device.Zombie = IntParse(item.no_zombie);

            return device;
        }

        #endregion Private Methods
    }
}
