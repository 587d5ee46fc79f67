/*
 * Checks that TypeSpPagerSource turns a row offset and page size into a page request for its query
 * delegate, passes its own parameters along, and reads the total count from the rowcount column.
 */
using System.Data;
using System.IO;
using System.Web;
using System.Web.SessionState;
using D9.BLL;
using D9.Interface.Model;
using Galbenia.Web.Script;
using Xunit;
using D9.Tests.Hosting;

namespace D9.Tests.BLL
{
    public class TypeSpPagerSourceTests
    {
        [Fact]
        public void EachPageAsksTheQueryForItsPageAndTheCountComesFromRowcount()
        {
            // The source needs a current request with a session; the finally block clears it so
            // later tests start without one.
            HttpContext.Current = InSession("Data Source=127.0.0.1;Initial Catalog=ZT1");
            try
            {
                PageAndCount();
            }
            finally
            {
                HttpContext.Current = null;
            }
        }

        private static void PageAndCount()
        {
            IHashObject asked = null;
            var source = new TypeSpPagerSource(new HashObject { { "ParID", 7 } }, p =>
            {
                asked = new HashObject();
                p.CopyTo(asked);
                var table = new DataTable();
                table.Columns.Add("rowcount", typeof(int));
                table.Columns.Add("FullName");
                table.Rows.Add(41, "a");
                return new ResultData { IsSuccess = true, Data = table };
            });

            // Offset 30 with page size 15 is expected to become PageNo 3, consistent with 30 / 15
            // + 1.
            source.GetItemList(30, 15);

            Assert.Equal(3, asked["PageNo"]);
            Assert.Equal(15, asked["PageSize"]);
            Assert.Equal(7, asked["ParID"]);
            // 41 is taken from the rowcount column, not from the single row the table holds.
            Assert.Equal(41, source.GetItemCount());
        }

        /// <summary>
        /// A request whose session holds the account's connection string, as after login.
        /// </summary>
        private static HttpContext InSession(string connectionString)
        {
            var context = TestRequests.NewSessionContext();
            // Puts the account's connection string in the session under
            // SessionManager.ConnStringKey.
            context.Session[SessionManager.ConnStringKey] = connectionString;
            return context;
        }
    }
}
