using System.Text.RegularExpressions;
using D9.Tests.Hosting;
using Xunit;

namespace D9.Tests.Views
{
    /// <summary>
    /// The pages of a paged grid as grid.js asks for them: DataService.GetPagerData under the pager's
    /// client id (its data source is the session's "pi_" + that id), a query (refresh) with the whole
    /// set of query params, a later page with none, which keeps the query in force.
    /// </summary>
    public class GridPagingTests
    {
        [Fact]
        public void LaterPageOfAReportReachesItsProcedureWithTheQueryAndThePagersPageSize()
        {
            SignedInSite site = SignedInSite.SignedIn();
            Answer page = site.Get("/Report/Sale/GoodsPrice.gspx");
            Match pager = Regex.Match(page.Body, @"\$create\(Sys\.UI\.Controls\.Pager, (\{[^}]*\}), ""([^""]+)""");
            Assert.True(pager.Success, page.Body);
            string pagerId = pager.Groups[2].Value;
            // The pager's page size, 10 when the server leaves it out (its default).
            Match size = Regex.Match(pager.Groups[1].Value, @"""pageSize"":(\d+)");
            int pageSize = size.Success ? int.Parse(size.Groups[1].Value) : 10;

            // 查询: grid.refresh(q) asks for page 1 with the whole set, QueryF2 among it.
            Answer query = site.PagerData(pagerId, "{\"FullName\":\"螺丝\",\"FullNameMatch\":1,\"QueryF2\":1}", 0, pageSize);
            Assert.False(query.JsonError, query.Body);
            site.TakeCommands();

            // Page 2 of the pager: no query params, the first item of the page and the page size.
            Answer next = site.PagerData(pagerId, "null", pageSize, pageSize);

            Assert.False(next.JsonError, next.Body);
            Assert.Contains("\"itemCount\":", next.Body);
            string command = Assert.Single(site.TakeCommands(), c => c.StartsWith("UP_BD_GoodsPriceList |"));
            Assert.Contains("pageNo=2, pageSize=" + pageSize + ",", command);
            Assert.Contains("fullName=螺丝, fullNameMatch=1", command);
        }
    }
}
