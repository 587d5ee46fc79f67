using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

namespace D9.Tests.Web
{
    /// <summary>
    /// Starts the site root D9/src under the host of the README and asks it what a browser and
    /// the account platform ask: the registrations of Application_Start answer or nothing does.
    /// </summary>
    public class SiteStartTests
    {
        [Fact]
        public void StartedSiteServesLoginRefusesAnUnknownAccountSendsProtectedPagesToLoginAndAnswersTheApiEntry()
        {
            RunSite(url =>
            {
                HttpWebResponse login = Get(url + "Login.gspx");
                Assert.Equal(HttpStatusCode.OK, login.StatusCode);
                Assert.Contains("<html", Read(login));

                HttpWebResponse main = Get(url + "Main.gspx");
                Assert.Equal(HttpStatusCode.Found, main.StatusCode);
                Assert.Contains("Login.gspx?Redir=", main.Headers["Location"]);

                // The login page's script proxy and its login call: an unknown account is refused.
                Assert.Contains("UserLogin", Read(Get(url + "D9/D9.Login.ajax/js")));
                string refused = Post(url + "D9/D9.Login.ajax/UserLogin", "application/json; charset=utf-8",
                    "{\"user\":{\"ZTName\":\"D9Data\",\"UserCode\":\"admin\",\"PassWord\":\"x\"}}");
                Assert.Contains("\"Code\":-2", refused);

                // ApiConfig registers the methods: an unregistered one would answer code 30 before the sign check.
                Assert.Contains("\"code\":20", Post(url + "Api/Entrance.gspx", "application/x-www-form-urlencoded", "method=d9.customer.bindzt"));
            });
        }

        [Fact]
        public void HostEndsTheFilePathAtTheHandlersExtensionAndSendsAnErrorInChineseWithItsMessage()
        {
            RunSite(url =>
            {
                // The grid's data service lives under a folder whose name holds dots.
                Assert.Contains("GetPagerData", Read(Get(url + "Galbenia.Web/Galbenia.Web.Script.DataService.ajax/js")));
                string noPager = Post(url + "Galbenia.Web/Galbenia.Web.Script.DataService.ajax/GetPagerData", "application/json; charset=utf-8",
                    "{\"pagerId\":\"none\",\"queryParams\":{},\"orders\":null,\"filter\":null,\"first\":0,\"count\":10}");
                Assert.Contains("\"Message\"", noPager);

                // A signed-out call of a signed-in page's web method: the error object, and its message in the header.
                var request = (HttpWebRequest)WebRequest.Create(url + "D9/D9.Base.AreaEdit.ajax/Save");
                request.Method = "POST";
                request.ContentType = "application/json; charset=utf-8";
                byte[] body = Encoding.UTF8.GetBytes("{\"model\":{}}");
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(body, 0, body.Length);
                }
                WebException error = Assert.Throws<WebException>(() => request.GetResponse());
                var response = (HttpWebResponse)error.Response;
                Assert.Equal("true", response.Headers["jsonerror"]);
                Assert.Equal("会话已失效，请重新登录！", Encoding.UTF8.GetString(Encoding.GetEncoding("ISO-8859-1").GetBytes(response.Headers["jsonmessage"])));
                Assert.Contains("\"Message\":\"会话已失效，请重新登录！\"", Read(response));
            });
        }

        /// <summary>Starts the site root D9/src under the host of the README and hands its address to the checks.</summary>
        private static void RunSite(Action<string> check)
        {
            string root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", ".."));
            int port = FreePort();
            var start = new ProcessStartInfo("mono", "stubs/XspHost/bin/XspHost.exe --root D9/src --address 127.0.0.1 --port " + port + " --nonstop")
            {
                WorkingDirectory = root,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            using (Process site = Process.Start(start))
            {
                try
                {
                    check("http://127.0.0.1:" + port + "/");
                }
                finally
                {
                    site.Kill();
                }
            }
        }

        private static HttpWebResponse Get(string url)
        {
            for (int tries = 0; ; tries++)
            {
                var request = (HttpWebRequest)WebRequest.Create(url);
                request.AllowAutoRedirect = false;
                try
                {
                    return (HttpWebResponse)request.GetResponse();
                }
                catch (WebException e) when (e.Response == null && tries < 60)
                {
                    Thread.Sleep(500);
                }
            }
        }

        private static string Post(string url, string contentType, string text)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "POST";
            request.ContentType = contentType;
            byte[] body = Encoding.UTF8.GetBytes(text);
            using (Stream stream = request.GetRequestStream())
            {
                stream.Write(body, 0, body.Length);
            }
            try
            {
                return Read((HttpWebResponse)request.GetResponse());
            }
            catch (WebException e) when (e.Response != null)
            {
                // An error answer (a web method's error object) is read as well.
                return Read((HttpWebResponse)e.Response);
            }
        }

        private static string Read(HttpWebResponse response)
        {
            using (var reader = new StreamReader(response.GetResponseStream()))
            {
                return reader.ReadToEnd();
            }
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
