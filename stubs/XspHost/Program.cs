// Stand-in for xsp4: Debian's xsp4 build needs Mono.Security's TLS classes, which this Mono no
// longer has, so it stops before serving. This serves an ASP.NET site the same way on plain HTTP:
//   mono XspHost.exe --root DIR --address 127.0.0.1 --port 8090 [--nonstop]
// Without --nonstop it stops when Enter is pressed, as xsp4 does.
using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Web.Hosting;

namespace XspHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string root = ".";
            string address = "127.0.0.1";
            int port = 8080;
            bool nonstop = false;
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--root": root = args[++i]; break;
                    case "--address": address = args[++i]; break;
                    case "--port": port = int.Parse(args[++i]); break;
                    case "--nonstop": nonstop = true; break;
                    default:
                        Console.Error.WriteLine("unknown option " + args[i]);
                        return 2;
                }
            }
            root = Path.GetFullPath(root);

            // The site's application domain loads this assembly from the site's bin/.
            string bin = Path.Combine(root, "bin");
            Directory.CreateDirectory(bin);
            string self = typeof(Program).Assembly.Location;
            string copy = Path.Combine(bin, Path.GetFileName(self));
            if (!File.Exists(copy) || File.GetLastWriteTimeUtc(copy) < File.GetLastWriteTimeUtc(self))
            {
                File.Copy(self, copy, true);
            }

            siteRoot = root;
            handlerExtensions = RequestData.HandlerExtensions(root);
            host = StartSite();
            var listener = new HttpListener();
            listener.Prefixes.Add("http://" + address + ":" + port + "/");
            listener.Start();
            Console.WriteLine("Listening on http://" + address + ":" + port + "/, root " + root);

            var thread = new Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try
                    {
                        context = listener.GetContext();
                    }
                    catch (HttpListenerException)
                    {
                        break;
                    }
                    ThreadPool.QueueUserWorkItem(_ => Serve(context));
                }
            });
            thread.IsBackground = !nonstop;
            thread.Start();
            if (!nonstop)
            {
                Console.WriteLine("Hit Return to stop the server.");
                Console.ReadLine();
                listener.Stop();
            }
            else
            {
                thread.Join();
            }
            return 0;
        }

        private static string siteRoot;
        private static string[] handlerExtensions;
        private static volatile SiteHost host;

        private static SiteHost StartSite()
        {
            return (SiteHost)ApplicationHost.CreateApplicationHost(typeof(SiteHost), "/", siteRoot);
        }

        private static void Serve(HttpListenerContext context)
        {
            try
            {
                RequestData request = RequestData.From(context.Request, handlerExtensions);
                ResponseData response;
                try
                {
                    response = host.Process(request);
                }
                catch (AppDomainUnloadedException)
                {
                    // The site restarted (bin/ or Web.config changed): start it again and retry once.
                    host = StartSite();
                    response = host.Process(request);
                }
                response.WriteTo(context.Response);
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex);
                try
                {
                    context.Response.StatusCode = 500;
                    context.Response.Close();
                }
                catch (ObjectDisposedException)
                {
                    // The listener already answered and closed this request (e.g. 411 for a POST without a length).
                }
            }
        }
    }

    /// <summary>Runs in the site's application domain.</summary>
    public sealed class SiteHost : MarshalByRefObject
    {
        public ResponseData Process(RequestData request)
        {
            var worker = new WorkerRequest(request);
            System.Web.HttpRuntime.ProcessRequest(worker);
            worker.Done.WaitOne();
            return worker.Response;
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }
    }
}
