using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Hosting;
using System.Web.SessionState;
using D9.BLL;
using D9.Model;
using Galbenia.Web.Ajax;
using Galbenia.Web.Handlers;
using Galbenia.Web.Script;
using Newtonsoft.Json.Linq;
using SqlServerStub;
using XspHost;

namespace D9.Tests.Hosting
{
    /// <summary>
    /// The site root D9/src in an ASP.NET application domain of its own, started as the README's
    /// host starts it (Application_Start runs on its first request), with one session in which a user
    /// of the account database "D9Data" is signed in. With the SQL Server stand-in no account exists,
    /// so the session is set up here, as a login would: each request runs the framework's handler of
    /// its kind (.gspx pages, .ajax calls, R.axd resources) with that session. The rows that the
    /// account database holds and the screens read (its settings, its account row) are the test data
    /// of AccountRows/*.json: for each command whose text holds a key, the rows under it.
    /// </summary>
    public sealed class SignedInSite : MarshalByRefObject
    {
        // The account database of the signed-in user, on the server and login of the site's Web.config
        // (whose providerName is the SQL Server stand-in).
        internal const string AccountDb = "Data Source=127.0.0.1;Initial Catalog=D9Data;User ID=d9;Password=d9;Connect Timeout=1";

        private static SignedInSite site;
        private static readonly System.Reflection.MethodInfo FinalFlush = typeof(HttpResponse).GetMethod("Flush",
            System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic, null, new[] { typeof(bool) }, null);
        private HttpSessionStateContainer session;
        private List<KeyValuePair<string, DataTable[]>> accountRows;

        /// <summary>The one site of the test run, started on first use.</summary>
        internal static SignedInSite Site
        {
            get
            {
                if (site == null)
                {
                    string tests = Path.GetDirectoryName(typeof(SignedInSite).Assembly.Location);
                    string root = Path.GetFullPath(Path.Combine(tests, "..", "..", "D9", "src"));
                    // The site's domain loads this class and the host's worker request from its bin/.
                    foreach (string file in new[] { typeof(SignedInSite).Assembly.Location, typeof(WorkerRequest).Assembly.Location })
                    {
                        File.Copy(file, Path.Combine(root, "bin", Path.GetFileName(file)), true);
                    }
                    site = (SignedInSite)ApplicationHost.CreateApplicationHost(typeof(SignedInSite), "/", root);
                    site.Start(Path.GetFullPath(Path.Combine(tests, "..", "Hosting", "AccountRows")));
                }
                return site;
            }
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }

        /// <summary>Runs in the site's domain: the first request starts the application.</summary>
        public void Start(string accountRowsFolder)
        {
            accountRows = AccountRows(accountRowsFolder);
            var worker = new WorkerRequest(NewRequest("GET", "/Login.gspx", string.Empty, null, null));
            HttpRuntime.ProcessRequest(worker);
            worker.Done.WaitOne();
            session = new HttpSessionStateContainer("signed-in", new SessionStateItemCollection(), new HttpStaticObjectsCollection(),
                60, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false);
        }

        /// <summary>
        /// The account rows of the folder's files, per part of a command's text; the rows of a
        /// command that several files answer stand together, and an array of arrays is several
        /// result sets, one table each.
        /// </summary>
        private static List<KeyValuePair<string, DataTable[]>> AccountRows(string folder)
        {
            var rows = new Dictionary<string, JArray>();
            foreach (string file in Directory.GetFiles(folder, "*.json").OrderBy(f => f, StringComparer.Ordinal))
            {
                foreach (JProperty command in JObject.Parse(File.ReadAllText(file)).Properties())
                {
                    if (!rows.ContainsKey(command.Name))
                    {
                        rows[command.Name] = new JArray();
                    }
                    foreach (JToken row in (JArray)command.Value)
                    {
                        rows[command.Name].Add(row);
                    }
                }
            }
            return rows.Select(command => new KeyValuePair<string, DataTable[]>(command.Key, ResultSets(command.Value))).ToList();
        }

        // An array of rows is one result set, an array of arrays several.
        private static DataTable[] ResultSets(JArray rows)
        {
            return rows.Count > 0 && rows.All(row => row is JArray) ? rows.Select(set => Table((JArray)set)).ToArray() : new[] { Table(rows) };
        }

        /// <summary>
        /// Signs the user in (again): the login user of the account database, with no limits
        /// loaded, and what the login puts beside it in the session; the command log starts empty,
        /// and the stand-in holds the account rows again.
        /// </summary>
        public void SignIn()
        {
            session.Clear();
            CommandLog.Clear();
            StubAnswers.Clear();
            foreach (var command in accountRows)
            {
                StubAnswers.Add(command.Key, command.Value);
            }
            WithSession(null, context => SessionManager.SetSessionValue(context, new LoginUser
            {
                UserId = 1,
                UserCode = "001",
                UserName = "admin",
                DBName = "D9Data",
                ConnectionString = AccountDb
            }));
        }

        /// <summary>Signs the user out: the session holds nothing, as before a login.</summary>
        public void SignOut()
        {
            session.Clear();
        }

        /// <summary>
        /// Puts rows in place for the commands whose text holds the part (after the account rows, which
        /// win for a part of theirs): a JSON array of rows, or an array of arrays for several result sets.
        /// </summary>
        public void Answer(string commandTextPart, string rowsJson)
        {
            StubAnswers.Add(commandTextPart, ResultSets(JArray.Parse(rowsJson)));
        }

        private static DataTable Table(JArray rows)
        {
            var table = new DataTable();
            foreach (JProperty cell in rows.Cast<JObject>().SelectMany(row => row.Properties()))
            {
                object value = Value(cell.Value);
                if (!table.Columns.Contains(cell.Name) && value != null)
                {
                    table.Columns.Add(cell.Name, value.GetType());
                }
            }
            foreach (JObject row in rows)
            {
                DataRow dataRow = table.NewRow();
                foreach (JProperty cell in row.Properties().Where(c => table.Columns.Contains(c.Name)))
                {
                    dataRow[cell.Name] = Value(cell.Value) ?? DBNull.Value;
                }
                table.Rows.Add(dataRow);
            }
            return table;
        }

        // JSON's whole numbers as int, its other numbers as decimal, as the account database holds them.
        private static object Value(JToken token)
        {
            object value = token.Type == JTokenType.Null ? null : ((JValue)token).Value;
            return value is long number && number >= int.MinValue && number <= int.MaxValue ? (int)number
                : value is double real ? (decimal)real : value;
        }

        /// <summary>The site with its user signed in afresh, and no command recorded yet.</summary>
        internal static SignedInSite SignedIn()
        {
            Site.SignIn();
            return Site;
        }

        /// <summary>A GET of a page or resource: the status and the body.</summary>
        public Answer Get(string pathAndQuery, params string[] headers)
        {
            return Send("GET", pathAndQuery, null, null, headers);
        }

        /// <summary>A web method call as the client scripts send it: its named arguments as JSON.</summary>
        public Answer Call(string path, string json)
        {
            return Send("POST", path, "application/json; charset=utf-8", json, new string[0]);
        }

        /// <summary>
        /// A page of a grid as grid.js asks for it: DataService.GetPagerData under the pager's client
        /// id, with the query params (JSON; null pages through the query in force).
        /// </summary>
        public Answer PagerData(string pagerId, string queryParams, int first, int count)
        {
            return Call("/Galbenia.Web/Galbenia.Web.Script.DataService.ajax/GetPagerData", "{\"pagerId\":\"" + pagerId + "\",\"queryParams\":"
                + queryParams + ",\"orders\":null,\"filter\":null,\"first\":" + first + ",\"count\":" + count + "}");
        }

        /// <summary>
        /// The client id of an opened page's pager (of the grid named, else the first), under which the
        /// session keeps its grid's paged source.
        /// </summary>
        internal static string PagerId(Answer page, string gridId = null)
        {
            string target = gridId == null ? string.Empty : Regex.Escape("\"target\":\"" + gridId + "\"");
            return Regex.Match(page.Body, @"Controls\.Pager, \{" + target + @"[^}]*\}, ""([^""]+)""").Groups[1].Value;
        }

        /// <summary>The commands that the SQL Server stand-in received in the site's domain since the last call.</summary>
        public string[] TakeCommands()
        {
            string[] commands = CommandLog.Commands.Select(c => c.CommandText + " | "
                + string.Join(", ", c.Parameters.Select(p => p.Key.TrimStart('@') + "=" + Convert.ToString(p.Value)))).ToArray();
            CommandLog.Clear();
            return commands;
        }

        /// <summary>Any request, as a browser sends it ("X-GalbeniaAjax: Delta=true" for a dialog).</summary>
        public Answer Send(string method, string pathAndQuery, string contentType, string body, string[] headers)
        {
            int q = pathAndQuery.IndexOf('?');
            string path = q < 0 ? pathAndQuery : pathAndQuery.Substring(0, q);
            string query = q < 0 ? string.Empty : pathAndQuery.Substring(q + 1);
            var headerList = new List<string>(headers);
            if (contentType != null)
            {
                headerList.Add("Content-Type: " + contentType);
            }
            // A browser names itself, and the pager's data service reads the name (PagerInfo.GetPagerData).
            if (!headerList.Any(h => h.StartsWith("User-Agent:", StringComparison.OrdinalIgnoreCase)))
            {
                headerList.Add("User-Agent: Mozilla/5.0 (X11; Linux x86_64) Chrome");
            }
            var worker = new WorkerRequest(NewRequest(method, path, query, headerList, body));
            WithSession(worker, context =>
            {
                string extension = Path.GetExtension(worker.GetFilePath());
                IHttpHandler handler = extension == ".gspx" ? new ScriptHandler()
                    : extension == ".ajax" ? new AjaxHandlerFactory().GetHandler(context, method, context.Request.RawUrl, context.Request.PhysicalPath)
                    : (IHttpHandler)new ResourceHandler();
                try
                {
                    handler.ProcessRequest(context);
                }
                catch (HttpException e)
                {
                    context.Response.Clear();
                    context.Response.StatusCode = e.GetHttpCode();
                    context.Response.Write(e.Message);
                }
                // The last flush, as the runtime ends a request: the whole body with its length. A
                // plain Flush() sends what is written so far in chunks of HTTP/1.1, whose framing
                // then stands in the answer's body.
                FinalFlush.Invoke(context.Response, new object[] { true });
            });
            worker.EndOfRequest();
            ResponseData response = worker.Response;
            return new Answer
            {
                Status = response.Status,
                Location = response.Headers.Where(h => h.Key == "Location").Select(h => h.Value).FirstOrDefault(),
                ContentType = response.Headers.Where(h => h.Key == "Content-Type").Select(h => h.Value).FirstOrDefault(),
                JsonError = response.Headers.Any(h => h.Key == "jsonerror"),
                Body = Encoding.UTF8.GetString(response.Body)
            };
        }

        private void WithSession(WorkerRequest worker, Action<HttpContext> work)
        {
            var context = worker != null ? new HttpContext(worker)
                : new HttpContext(new HttpRequest("Login.gspx", "http://127.0.0.1/Login.gspx", string.Empty), new HttpResponse(new StringWriter()));
            SessionStateUtility.AddHttpSessionStateToContext(context, session);
            HttpContext.Current = context;
            try
            {
                work(context);
            }
            finally
            {
                HttpContext.Current = null;
            }
        }

        private static RequestData NewRequest(string method, string path, string query, IList<string> headers, string body)
        {
            headers = headers ?? new List<string>();
            byte[] bytes = body == null ? new byte[0] : Encoding.UTF8.GetBytes(body);
            if (bytes.Length > 0)
            {
                // HttpRequest reads as much of the body as the header says, as with a client's request.
                headers = headers.Concat(new[] { "Content-Length: " + bytes.Length }).ToList();
            }
            return new RequestData
            {
                Method = method,
                Path = path,
                FilePath = RequestDataPath(path, out string pathInfo),
                PathInfo = pathInfo,
                Query = query,
                RawUrl = path + (query.Length > 0 ? "?" + query : string.Empty),
                Version = "HTTP/1.1",
                HeaderNames = headers.Select(h => h.Substring(0, h.IndexOf(':'))).Concat(new[] { "Host" }).ToArray(),
                HeaderValues = headers.Select(h => h.Substring(h.IndexOf(':') + 1).Trim()).Concat(new[] { "127.0.0.1" }).ToArray(),
                Body = bytes,
                RemoteAddress = "127.0.0.1",
                LocalAddress = "127.0.0.1",
                LocalPort = 80
            };
        }

        private static string RequestDataPath(string path, out string pathInfo)
        {
            RequestData.SplitPath(path, RequestData.HandlerExtensions(HttpRuntime.AppDomainAppPath), out string filePath, out pathInfo);
            return filePath;
        }
    }

    /// <summary>What the site answered.</summary>
    [Serializable]
    public sealed class Answer
    {
        public int Status;
        public string Location;
        public string ContentType;
        public bool JsonError;
        public string Body;
    }
}
