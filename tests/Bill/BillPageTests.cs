/*
 * Calls bill page methods directly and checks the SQL they send, as SqlServerStub's CommandLog
 * records it, with query results supplied through StubAnswers. xUnit builds a new instance for
 * each test, so the constructor and Dispose run around every test. The constructor registers
 * ModelRegistry, empties the log, signs in and puts a LoginUser with UserId 5 into the session.
 * Dispose sets HttpContext.Current back to null.
 */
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
            // UserId 5 is the value the first test expects back as the OperatorID parameter.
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
            // Only one command may mention OT_LastSelectedBaseInfo, so the call with "Remark" must
            // record nothing.
            page.SaveLastSelectBaseInfo(9, "Remark");

            RecordedCommand saved = Assert.Single(CommandLog.Commands, c => c.CommandText.Contains("OT_LastSelectedBaseInfo"));
            // Parameters are compared by name without their '@', whichever way they were named.
            var values = saved.Parameters.ToDictionary(p => p.Key.TrimStart('@'), p => p.Value);
            Assert.Equal(8, values["BaseType"]);
            Assert.Equal(7, values["BaseID"]);
            Assert.Equal(5, values["OperatorID"]);
        }

        [Fact]
        public void PartnerOverdueCheck_CountsThePaymentDeadlineNotTheStatementDayBackFromToday()
        {
            // Paid monthly with monthly statements (statement day 0), within 10 days.
            var partner = new System.Data.DataTable();
            partner.Columns.Add("PaidCircle", typeof(int));
            partner.Columns.Add("StatementPeriod", typeof(int));
            partner.Columns.Add("PaidDeadline", typeof(int));
            partner.Rows.Add(3, 0, 10);
            StubAnswers.Add("SELECT PaidCircle,StatementPeriod,PaidDeadline FROM BD_BType", partner);
            try
            {
                new BuyBill().btypeDealCheck(6);
            }
            finally
            {
                // This runs in finally so the partner row cannot answer another test's commands.
                StubAnswers.Clear();
            }

            // Overdue are the unsettled bills up to the end of the month before the one 10 days back.
            DateTime tenDaysBack = DateTime.Today.AddDays(-10);
            RecordedCommand check = Assert.Single(CommandLog.Commands, c => c.CommandText.Contains("@BillEndDate"));
            // AddDays(-Day) lands on the last day of the month before: if ten days back is day 5
            // of a month, five more days back is that previous month's end.
            Assert.Equal(tenDaysBack.AddDays(-tenDaysBack.Day), check["BillEndDate"]);
            Assert.Equal(6, check["BTypeID"]);
        }

        [Fact]
        public void UnitsOfAGoods_AreReadFromTheGivenDatabase_AndLeaveTheDefaultConnectionAlone()
        {
            Galbenia.Task.TaskConfig.ConnectString = null;

            new D9.Bill.AuQtySet().intiDataSource(3, D9.Tests.Hosting.TestRequests.StubDb);

            // The connection string passed in must not be written into the shared default.
            Assert.Null(Galbenia.Task.TaskConfig.ConnectString);
            RecordedCommand units = Assert.Single(CommandLog.Commands, c => c.CommandText.Contains("FROM BD_Goods_Price"));
            Assert.Equal(D9.Tests.Hosting.TestRequests.StubDb, units.ConnectionString);
        }
    }
}
