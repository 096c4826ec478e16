/*
 * Imports device history records for a user account from an API into the database through XPO. The
 * constructor builds a date-range query fragment from the user's last run. SaveDataAsync writes
 * every returned record in its own unit of work, skipping ones already stored. It then stores the
 * date of the last processed item as the new last run, through the base class's account session.
 */
using DevExpress.Xpo;
using GALNOREL.ClientData.DataAccess.Model;
using GALNOREL.ClientData.Model;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace GALNOREL.ClientData.Services.API
{
    internal class DeviceHistoryApi : BaseApi
    {
        public override string DateValue { get; }

        public override string ApiValue { get; } = "device_history";

        public override string ApiName { get; } = "Device History";
        public override string SortValue { get; } = "&order_by={\"date\":\"ASC\"}";

        public DeviceHistoryApi(UserAccount user, TaskToken taskToken) : base(user, taskToken)
        {
            // The range ends at tomorrow, so records dated today are still included.
            var toDate = DateTime.Now.AddDays(1).ToString("yyyy-MM-dd");
            // On a first run (MinValue), DateValue stays null and no date filter is applied.
            if (user.DeviceHistoryLastRun != DateTime.MinValue)
            {
                // Starting one day before the last run overlaps the previous window. Repeated
                // records are filtered out by CreateIfNotExistAsync.
                DateValue = $"&from_date={user.DeviceHistoryLastRun.AddDays(-1):yyyy-MM-dd}&to_date={toDate}";
            }
        }

        public override async Task SaveDataAsync(dynamic data, bool saveLastRun = true)
        {
            var latestTime = DateTime.MinValue;
            using(var uow = new UnitOfWork())
            {
                var currentUser = uow.Query<UserAccount>().First(x => x.Oid == User.Oid);
                foreach (var item in data)
                {
                    latestTime = await CreateIfNotExistAsync(item, uow, currentUser);
                }
                await uow.CommitChangesAsync();
            }

            // When data is empty, latestTime stays MinValue and the previous last run is kept.
            if (latestTime != DateTime.MinValue && saveLastRun)
                UowUserAccount.DeviceHistoryLastRun = latestTime;

            await Uow.CommitChangesAsync();
        }

        private async Task<DateTime> CreateIfNotExistAsync(dynamic item, Session uow, UserAccount user)
        {

            int deviceId = int.Parse(item.device_id.ToString());
            DateTime date = DateTime.Parse(item.date.ToString());
            // An existing record with the same date, device and user is not duplicated. Its date
            // is still returned, so it advances latestTime.
            if (await uow.Query<DeviceHistory>().AnyAsync(x => x.Date == date && x.DeviceId == deviceId && x.UserAccount.Oid == user.Oid))
            {
                return date;
            }

            // Creating the object with the session attaches it to uow, so the commit in
            // SaveDataAsync persists it.
            var history = new DeviceHistory(uow)
            {
                DeviceId = deviceId,
                Date = date,
                Score = int.Parse(item.score.ToString()),
                EOL = int.Parse(item.eol.ToString()),
                Insecure = int.Parse(item.insecure.ToString()),
                Patched = int.Parse(item.patched.ToString()),
                Total = int.Parse(item.total.ToString()),
                UserAccount = user
            };

            return date;
        }

        public override void SaveLastRun()
        {
            UowUserAccount.DeviceHistoryLastRun = DateTime.Now;
            Uow.CommitChanges();
        }
    }
}
