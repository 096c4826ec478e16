// Stand-in for the web service's CSI API, which can't be had here: serves the logins and the
// device and device_history tables of a JSON data file on http://127.0.0.1:PORT/.
// Usage: mono CsiApi.exe PORT DATA-FILE
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json.Linq;

namespace CsiApi
{
    /// <summary>
    /// The data: {"users": [{"username", "password", "device": [rows], "device_history": [rows]}]}.
    /// A test may change it between requests.
    /// </summary>
    public class CsiApiServer : IDisposable
    {
        private static readonly Dictionary<string, string> DateFields = new Dictionary<string, string>
        {
            ["device"] = "updated",
            ["device_history"] = "date"
        };

        private readonly JObject _data;
        private readonly HttpListener _listener = new HttpListener();
        private readonly Dictionary<string, JToken> _tokens = new Dictionary<string, JToken>();

        public CsiApiServer(JObject data)
        {
            _data = data;
        }

        public static void Main(string[] args)
        {
            new CsiApiServer(JObject.Parse(File.ReadAllText(args[1]))).Start(int.Parse(args[0]));
            Console.WriteLine($"CSI API stand-in listening on http://127.0.0.1:{args[0]}/");
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start(int port)
        {
            _listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            _listener.Start();
            Task.Run(ServeAsync);
        }

        public void Dispose()
        {
            _listener.Close();
        }

        private async Task ServeAsync()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception) when (!_listener.IsListening)
                {
                    return;
                }

                JObject body = null;
                var request = context.Request;
                lock (_data)
                {
                    if (request.Url.AbsolutePath == "/csi/api/" && request.HttpMethod == "POST" && request.QueryString["action"] == "manuallogin")
                    {
                        using (var reader = new StreamReader(request.InputStream))
                        {
                            body = Login(HttpUtility.ParseQueryString(reader.ReadToEnd()));
                        }
                    }
                    else if (request.Url.AbsolutePath == "/csi/api/" && request.HttpMethod == "GET" && request.QueryString["action"] == "api")
                    {
                        body = Rows(request.QueryString);
                    }
                }

                if (body == null)
                {
                    context.Response.StatusCode = 404;
                }
                else
                {
                    var bytes = Encoding.UTF8.GetBytes(body.ToString());
                    context.Response.ContentType = "application/json";
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                }
                context.Response.Close();
            }
        }

        private JObject Login(NameValueCollection form)
        {
            var user = _data["users"].FirstOrDefault(u => (string)u["username"] == form["username"] && (string)u["password"] == form["password"]);
            if (user == null)
            {
                return new JObject { ["reason"] = "Invalid user name or password." };
            }

            var token = Guid.NewGuid().ToString("N");
            _tokens[token] = user;
            return new JObject { ["uid"] = token };
        }

        /// <summary>
        /// The token's user's rows of the table, kept within from_date..to_date, sorted by
        /// order_by, one page of result_per_page rows.
        /// </summary>
        private JObject Rows(NameValueCollection query)
        {
            var which = query["which"] ?? "";
            if (!_tokens.TryGetValue(query["uid"] ?? "", out var user) || !DateFields.TryGetValue(which, out var dateField))
            {
                return new JObject { ["success"] = false, ["error_code"] = user == null ? 1 : 2 };
            }

            IEnumerable<JToken> rows = user[which] ?? new JArray();
            if (query["from_date"] != null)
            {
                rows = rows.Where(row => ((DateTime)row[dateField]).Date >= DateTime.Parse(query["from_date"]));
            }
            if (query["to_date"] != null)
            {
                rows = rows.Where(row => ((DateTime)row[dateField]).Date <= DateTime.Parse(query["to_date"]));
            }
            foreach (var order in JObject.Parse(query["order_by"] ?? "{}").Properties())
            {
                rows = (string)order.Value == "DESC"
                    ? rows.OrderByDescending(row => (JValue)row[order.Name])
                    : rows.OrderBy(row => (JValue)row[order.Name]);
            }

            var matching = rows.ToList();
            var perPage = int.Parse(query["result_per_page"]);
            var page = int.Parse(query["page"]);
            return new JObject
            {
                ["success"] = true,
                ["has_more"] = page * perPage < matching.Count,
                ["data"] = new JObject
                {
                    ["total"] = matching.Count,
                    ["rows"] = new JArray(matching.Skip((page - 1) * perPage).Take(perPage))
                }
            };
        }
    }
}
