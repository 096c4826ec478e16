/*
 * Runs one paged API sync for a user. It logs in once for a session token, then walks the API's
 * result pages and passes each page's rows to the subclass's SaveDataAsync while the next page is
 * fetched. The outcome is recorded in a History row and a SyncResult. The constructor opens a
 * UnitOfWork and loads the user again inside it, so the History row belongs to that unit, which
 * PerformSyncAsync commits in its finally block on success and on failure. Subclasses supply the
 * URL fragments, the name, the saving and SaveLastRun, which runs only after every page has been
 * saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

using DevExpress.Xpo;

using GALNOREL.ClientData.DataAccess.Model;
using GALNOREL.ClientData.Model;
using GALNOREL.Logging;

namespace GALNOREL.ClientData.Services.API
{
    internal abstract class BaseApi
    {
        /// <summary>
        /// PerformSyncAsync appends ApiValue, DateValue and SortValue to the URL directly and in
        /// that order, with nothing between them, so any separator must be part of the value
        /// itself.
        /// </summary>
        public abstract string DateValue { get; }
        public abstract string ApiValue { get; }
        public abstract string SortValue { get; }
        public abstract string ApiName { get; }

        protected readonly HttpClient Client;
        protected readonly UserAccount User;
        /// <summary>
        /// The same account loaded through Uow, so History references an object owned by that unit.
        /// User is the caller's instance, and SetStatus writes progress to it.
        /// </summary>
        protected readonly UserAccount UowUserAccount;
        protected readonly TaskToken TaskToken;
        protected readonly UnitOfWork Uow;
        protected readonly History History;

        /// <summary>
        /// Rows requested per page. Wait is in milliseconds (10 minutes between 503/504 retries).
        /// With the 6-minute client timeout, the worst case is 3 sends of 6 minutes plus 2 waits of
        /// 10 minutes, about 38 minutes per request.
        /// </summary>
        protected const int Limit = 3000;
        protected const int Retry = 3;
        protected const int Wait = 600000;

        /// <summary>
        /// Cached after the first successful login, so later GetToken calls skip the login request.
        /// </summary>
        protected string Token;
        protected SyncResult Result;
        public abstract Task SaveDataAsync(dynamic data, bool saveLastRun = true);
        public abstract void SaveLastRun();

        protected BaseApi(UserAccount user, TaskToken taskToken)
        {
            User = user;
            Uow = new UnitOfWork();
            Result = new SyncResult(User.Oid, User.UserName);
            // First throws if no stored account has this Oid, so construction fails for an unsaved
            // user.
            UowUserAccount = Uow.Query<UserAccount>().First(x => x.Oid == User.Oid);
            TaskToken = taskToken;

            Client = new HttpClient
            {
                BaseAddress = new Uri(User.SiteUrl),
                Timeout = TimeSpan.FromMinutes(6)
            };
            Client.DefaultRequestHeaders.Add("User-Agent", "Software Vulnerability Manager Client Data Tool");

            History = new History(Uow)
            {
                Start = DateTime.Now,
                UserAccount = UowUserAccount
            };
        }

        public void SetStatus(string status, bool consoleLog = false)
        {
            // A null or empty status is ignored and the previous status stays visible.
            if (string.IsNullOrEmpty(status))
            {
                return;
            }

            if (consoleLog)
            {
                Console.WriteLine($"{User.UserName}({User.Oid}) {ApiName} - {status}");
            }

            User.Status = status;
            // Called after Status is set so progress listeners read the new value.
            TaskToken.ReportProgress();
        }

        public async Task<string> MakeApiRequestAsync(HttpRequestMessage request)
        {
            var retry = 0;
            HttpResponseMessage response = null;

            // Up to Retry (3) attempts in all; only 504 and 503 wait and retry, and any other
            // failure status ends the loop at once. A request message can be sent only once, so
            // each attempt sends a copy, with the body read before the first send.
            var body = request.Content == null ? null : await request.Content.ReadAsByteArrayAsync();
            // Trace: a 503, then a 503, then a 503 raises retry to 3; retry equals Retry, so the
            // loop breaks and the exception reports ServiceUnavailable. A 404 on the first try
            // breaks at once.
            while (retry < Retry)
            {
                var requestCopy = new HttpRequestMessage(request.Method, request.RequestUri);
                if (body != null)
                {
                    requestCopy.Content = new ByteArrayContent(body);
                    requestCopy.Content.Headers.ContentType = request.Content.Headers.ContentType;
                }
                response = await Client.SendAsync(requestCopy);
                if (response.IsSuccessStatusCode)
                {
                    return response.Content.ReadAsStringAsync().Result;
                }

                retry++;
                if (response.StatusCode == HttpStatusCode.GatewayTimeout ||
                    response.StatusCode == HttpStatusCode.ServiceUnavailable)
                {
                    if (retry != Retry)
                    {
                        await Task.Delay(Wait);
                        continue;
                    }
                }
                break;
            }
            
            // The loop runs at least once, so response holds the last attempt's status here.
            throw new Exception($"Request failed - Status Code:{response?.StatusCode}");
        }

        public async Task<string> GetToken()
        {
            if (!string.IsNullOrWhiteSpace(Token))
            {
                return Token;
            }

            // Sends the credentials as a form body, escaped, with null values sent as empty
            // strings.
            var request = new HttpRequestMessage(HttpMethod.Post, "/csi/api/?action=manuallogin")
            {
                Content = new StringContent($"username={Uri.EscapeDataString(User.UserName ?? string.Empty)}&password={Uri.EscapeDataString(User.Password ?? string.Empty)}", Encoding.UTF8, "application/x-www-form-urlencoded")
            };
            // StringContent adds a charset parameter to Content-Type; replacing the header sends
            // the bare media type.
            request.Content.Headers.Remove("Content-Type");
            request.Content.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
            var json = JsonService.Deserialize(await MakeApiRequestAsync(request));
            // A login reply without uid is treated as failure, and the server's reason is included
            // in the message.
            if (json.uid == null)
            {
                throw new Exception($"Failed to get token for user:{User.UserName} {json.reason?.ToString()}");
            }

            Token = json.uid.ToString();

            return Token;
        }

        public virtual async Task<SyncResult> PerformSyncAsync()
        {
            History.API = ApiName;
            try
            {
                TaskToken.CancelToken.ThrowIfCancellationRequested();
                SetStatus("Getting token", true);
                var token = await GetToken();

                var baseUrl = "/csi/api/?uid=" + token + "&action=api&which=" + ApiValue + DateValue + SortValue;
                // Pages are numbered from 1, and each request asks for Limit rows.
                var current = 1;

                //Sync all of the data from the result sets
                SetStatus("Syncing " + ApiName, true);
                var task = Task.CompletedTask;
                try
                {
                    while (true)
                    {
                        TaskToken.CancelToken.ThrowIfCancellationRequested();

                        SetStatus($"Syncing {ApiName}, {current}");
                        var url = $"{baseUrl}&result_per_page={Limit}&page={current}";

                        var request = new HttpRequestMessage(HttpMethod.Get, url);

                        var response = await MakeApiRequestAsync(request);

                        var json = JsonService.Deserialize(response);
                        if (json.success == false)
                        {
                            throw new Exception($"API returned with error code:{json.error_code}");
                        }
                        // has_more alone ends the loop; total only decides whether this page has
                        // rows to save.
                        bool hasMore = json.has_more;
                        int count = json.data.total;

                        // Awaiting the previous save before starting the next keeps at most one
                        // save running while the next page is fetched, and saves run in page
                        // order.
                        if (count > 0)
                        {
                            await task;
                            task = SaveDataAsync(json.data.rows);
                        }

                        if (!hasMore)
                        {
                            break;
                        }
                        current++;
                    }
                }
                finally
                {
                    // The last page's save is still pending when the loop ends, or when a later
                    // page fails, so it must finish before SaveLastRun records the run as complete
                    // or the commit below runs, and its errors are not lost.
                    await task;
                }

                // Reached only when every page was fetched and every save finished.
                SaveLastRun();

                SetStatus("Success", true);
                History.Result = "Success";
                Result.SetResult("Success", ApiName);
            }
            catch (Exception ex)
            {
                // Cancellation lands here too, so a cancelled run is recorded as "Failed - " plus
                // the cancellation message.
                Logger.Log.Error($"{ex} {ex.InnerException?.Message}");
                History.Result = "Failed - " + ex.Message;
                Result.SetResult("Failed - " + ex.Message, ApiName);
                SetStatus("Failed", true);
                return Result;
            }
            finally
            {
                History.End = DateTime.Now;
                // Runs on both the success and failure paths, so History is stored with its End
                // time either way.
                await Uow.CommitChangesAsync();
            }
            return Result;
        }

        protected DateTime DateParse(dynamic date)
        {
            // Null or empty input gives DateTime.MinValue. Other text is parsed with the current
            // culture and throws if it cannot be read.
            return string.IsNullOrEmpty(date?.ToString()) ? default(DateTime) : DateTime.Parse(date.ToString());
        }

        protected int? IntParse(dynamic value, int? defaultValue = null)
        {
            // Returns defaultValue for null or non-integer text, e.g. "12a" gives null unless a
            // default is passed.
            return int.TryParse(value?.ToString(), out int response) ? response : defaultValue;
        }

        protected string StringParse(dynamic value, string defaultValue = null)
        {
            // An empty string is treated like null and replaced by defaultValue.
            var result = (string)value?.ToString();
            return !string.IsNullOrEmpty(result) ? result : defaultValue;
        }
    }
}
