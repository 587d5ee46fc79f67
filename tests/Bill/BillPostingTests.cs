/*
 * Tests VipChargeBillPostBLL directly on the StubDb connection, reading the recorded commands from
 * CommandLog, which each test clears first. Charge builds a posted top-up bill with one card line
 * and takes the bill number and receiving account from the caller. Post checks the account before
 * saving, and PostOnly posts a bill that is already saved.
 */
using System.Linq;
using Galbenia.Web.Script;
using D9.BLL.Bill.Vip;
using D9.Interface.Model;
using D9.Model.Bill.Vip;
using SqlServerStub;
using Xunit;
using D9.Tests.Hosting;

namespace D9.Tests.Bill
{
    public class BillPostingTests
    {
        // Named in tests/App.config with the SQL Server stand-in as its provider (it answers no rows).
        private const string StubConnection = TestRequests.StubDb;

        private static VipChargeBillModel Charge(long billNo, int financeID)
        {
            VipChargeBillModel bill = new VipChargeBillModel { BillNo = billNo, BillCode = "HC-001", BillType = 601, IsDraft = 0, FinanceID = financeID, Total = 100 };
            bill.Details.Add(new VipChargeBillDetail { VipCardNO = "V001" });
            return bill;
        }

        [Fact]
        public void ChargeWithUnknownReceivingAccount_IsRefusedBeforeAnythingIsSaved()
        {
            CommandLog.Clear();
            VipChargeBillPostBLL poster = new VipChargeBillPostBLL { ConnectionString = StubConnection };

            // Bill number 0 with account 42; the account lookup finds nothing, so Post stops after
            // it.
            IResultData result = poster.Post(Charge(0, 42));

            Assert.False(result.IsSuccess);
            // The refusal message is read from CustomData under the key msg.
            Assert.Contains("收款账户", (string)((IHashObject)result.CustomData)["msg"]);
            RecordedCommand lookup = CommandLog.Commands.Single();
            Assert.Contains("FROM BD_Finance", lookup.CommandText);
            // The account id is the lookup's only parameter; ToString makes the check independent
            // of its numeric type.
            Assert.Equal("42", lookup.Parameters.Single().Value.ToString());
        }

        [Fact]
        public void PostOnly_RunsThePostingProcedureForTheSavedBillWithoutSavingIt()
        {
            CommandLog.Clear();
            VipChargeBillPostBLL poster = new VipChargeBillPostBLL { ConnectionString = StubConnection };

            // Account 0 here: PostOnly makes no account lookup, since the posting procedure must
            // be the only command.
            IResultData result = poster.PostOnly(Charge(5, 0));

            Assert.True(result.IsSuccess);
            RecordedCommand post = CommandLog.Commands.Single();
            Assert.Equal("UP_PD_PostingBill", post.CommandText);
            Assert.Contains(post.Parameters, p => p.Key.TrimStart('@') == "BillNo" && p.Value.ToString() == "5");
            // The posting procedure receives the bill's own number 5 and its type 601.
            Assert.Contains(post.Parameters, p => p.Key.TrimStart('@') == "BillTypeID" && p.Value.ToString() == "601");
        }
    }
}
