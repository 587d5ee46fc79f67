using System.Collections.Generic;
using System.Linq;
using D9.Tests.Hosting;
using Xunit;

namespace D9.Tests.Views
{
    /// <summary>
    /// The report screens of Report/Sale, Report/Stock and Report/Vip and their dialogs, opened by the
    /// signed-in user, and the jobs of their buttons through the SQL Server stand-in.
    /// </summary>
    public class ReportSaleStockViewsTests
    {
        // The dialogs that their openers open with page params.
        private static readonly Dictionary<string, string> PageParams = new Dictionary<string, string>
        {
            { "/Report/Stock/AdjustWhsPtEdit.gspx", "{\"WhsID\":1,\"GoodsID\":1}" },
            { "/Report/Stock/SelectProduceModel.gspx", "{\"OutRowCount\":0,\"InRowCount\":0,\"OutWhsID\":1,\"InWhsID\":1}" },
            { "/Report/Vip/VipCardTypeEdit.gspx", "{\"Type\":\"New\"}" },
        };

        [Fact]
        public void EveryScreenRenders()
        {
            var screens = Screens.Of("Report/Sale").Concat(Screens.Of("Report/Stock")).Concat(Screens.Of("Report/Vip"));
            Assert.Empty(Screens.NotRendering(screens, PageParams));
        }
    }
}
