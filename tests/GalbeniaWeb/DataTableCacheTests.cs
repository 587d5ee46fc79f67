using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Web;
using System.Web.SessionState;
using Galbenia.Web.Script.Internal;
using Xunit;

namespace D9.Tests.GalbeniaWeb
{
    /// <summary>
    /// The store of large tables with memcached on (the memcached stand-in): a table is added as
    /// NormalCacheManager adds it, its view info in the request and its write on a thread of its
    /// own, and read back in a request of the same session.
    /// </summary>
    public class DataTableCacheTests
    {
        private const string SessionID = "table-cache";

        private static DataTable Table(int rows)
        {
            var table = new DataTable("grid");
            table.Columns.Add("Memo", typeof(string));
            for (int i = 0; i < rows; i++)
            {
                table.Rows.Add(new string('x', 1000) + i);
            }
            return table;
        }

        private static void Add(DataTableCache cache, DataTable table)
        {
            DataTableCache.InitCacheInfo(table);
            Exception error = null;
            var writer = new Thread(() =>
            {
                try
                {
                    cache.Write(SessionID, table.TableName, table, Stopwatch.StartNew());
                }
                catch (Exception e)
                {
                    error = e;
                }
            });
            writer.Start();
            writer.Join();
            Assert.Null(error);
        }

        [Fact]
        public void ATableIsReadBackWholeAlsoAfterItIsWrittenAgainInMoreChunks()
        {
            var context = new HttpContext(new HttpRequest("", "http://127.0.0.1/", ""), new HttpResponse(new StringWriter()));
            SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer(SessionID,
                new SessionStateItemCollection(), new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            HttpContext.Current = context;
            try
            {
                var cache = new DataTableCache(true, Path.Combine(Path.GetTempPath(), "D9.Tests.TableCache"), false);

                Add(cache, Table(10));
                Assert.Equal(10, cache.Read(SessionID, "grid", Stopwatch.StartNew()).Rows.Count);

                // Some three megabytes: more than one chunk of the store.
                Add(cache, Table(3000));
                DataTable table = cache.Read(SessionID, "grid", Stopwatch.StartNew());
                Assert.Equal(3000, table.Rows.Count);
                Assert.Equal(new string('x', 1000) + 2999, table.Rows[2999]["Memo"]);
            }
            finally
            {
                HttpContext.Current = null;
            }
        }
    }
}
