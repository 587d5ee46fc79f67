using System;
using System.Linq;
using System.Web;
using D9.BLL;
using D9.Bill.Buy;
using D9.Model;
using D9.Tests.Web;
using SqlServerStub;
using Xunit;

namespace D9.Tests.Bill
{
    public class BillPageTests : IDisposable
    {
        public BillPageTests()
        {
            StructureMap.ObjectFactory.Container.Configure(x => x.AddRegistry<ModelRegistry>());
            CommandLog.Clear();
            PagesTests.SignIn();
            HttpContext.Current.Session[SessionManager.LoginUserKey] = new LoginUser { UserId = 5 };
        }

        public void Dispose()
        {
            HttpContext.Current = null;
        }

        [Fact]
        public void LastPickedOutgoingWarehouse_IsRecordedUnderKind8_AndAnUnknownFieldIsNotRecorded()
        {
            BuyBill page = new BuyBill();

            page.SaveLastSelectBaseInfo(7, "OutWhsID");
            page.SaveLastSelectBaseInfo(9, "Remark");

            RecordedCommand saved = Assert.Single(CommandLog.Commands, c => c.CommandText.Contains("OT_LastSelectedBaseInfo"));
            var values = saved.Parameters.ToDictionary(p => p.Key.TrimStart('@'), p => p.Value);
            Assert.Equal(8, values["BaseType"]);
            Assert.Equal(7, values["BaseID"]);
            Assert.Equal(5, values["OperatorID"]);
        }
    }
}
