using System.Collections.Generic;
using System.Linq;
using D9.Tests.Hosting;
using Xunit;

namespace D9.Tests.Views
{
    public class BillViewsTests
    {
        // The dialogs that their openers give page params.
        private static readonly Dictionary<string, string> Opened = new Dictionary<string, string>
        {
            { "/Bill/AuQtySet.gspx", "{\"GoodsID\":7}" },
            { "/Bill/ChoosePrice.gspx", "{\"GoodsID\":7,\"UnitID\":1,\"BTypeID\":5,\"BillType\":201}" },
            { "/Bill/PayRecList.gspx", "{\"isPay\":\"1\",\"BillNo\":5}" },
            { "/Bill/QueryAtype.gspx", "{\"AtypeList\":[{\"FinanceID\":3,\"FinanceName\":\"现金\",\"Total\":50}]}" },
            { "/Bill/QueryWXPayLog.gspx", "{\"WXPayLog\":[]}" },
            { "/Bill/BillFormula/SetFormula.gspx", "{\"billtype\":201,\"ColumnDataField\":\"CustomerColumn1\",\"ColumnName\":\"毛利\",\"setColumnDataField\":\"Qty,Total\",\"setColumnName\":\"数量,金额\"}" },
            { "/Bill/Accounts/RetSettle.gspx", "{\"BillType\":401,\"BillNo\":5,\"PayRecBillCode\":\"FK-001\",\"PayRecTotal\":100}" },
        };

        [Fact]
        public void EveryBillScreen_Renders()
        {
            Assert.Empty(Screens.NotRendering(Screens.Of("Bill"), Opened));
        }
    }
}
