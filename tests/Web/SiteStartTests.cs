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
    /// Starts the site root 003_D9/src under the host of the README and asks it what a browser and
    /// the account platform ask: the registrations of Application_Start answer or nothing does.
    /// </summary>
    public class SiteStartTests
    {
        [Fact]
        public void StartedSiteServesLoginRefusesAnUnknownAccountSendsProtectedPagesToLoginAndAnswersTheApiEntry()
        {
            string root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", ".."));
            int port = FreePort();
            var start = new ProcessStartInfo("mono", "stubs/XspHost/bin/XspHost.exe --root 003_D9/src --address 127.0.0.1 --port " + port + " --nonstop")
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
                    string url = "http://127.0.0.1:" + port + "/";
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
            return Read((HttpWebResponse)request.GetResponse());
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
