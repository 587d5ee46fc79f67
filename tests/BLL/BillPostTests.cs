/*
 * Tests BillPost's save-and-post sequence through VoucherPost, a subclass whose save steps only
 * record their names and whose header save assigns NewBillNo as the bill number. Each test posts a
 * one-line voucher and checks the result's IsSuccess, the msg, BillNo or Step entries of its
 * CustomData, the steps that ran, and the commands CommandLog recorded. Tests that assert on
 * CommandLog clear it first so only their own commands are counted.
 */
using System.Collections.Generic;
using System.Linq;
using Galbenia.Task;
using Galbenia.Web.Script;
using D9.BLL.Bill;
using D9.DAL.Bill.Accounts;
using D9.Interface.Model;
using D9.Model.Bill.Accounts;
using SqlServerStub;
using Xunit;
using D9.Tests.Hosting;

namespace D9.Tests.BLL
{
    public class BillPostTests
    {
        // Named in tests/App.config with the SQL Server stand-in as its provider.
        private const string StubConnection = TestRequests.StubDb;

        /// <summary>
        /// A voucher poster shaped like the business-voucher class: the header save hands out a
        /// bill number, posting writes the posting list through the voucher DAL on the shared Db.
        /// </summary>
        private class VoucherPost : BillPost<BizCredenceModel, BizCredenceDetail>
        {
            /// <summary>
            /// Names of the overridden steps in the order the base class called them; for a draft
            /// the tests expect db, index, details.
            /// </summary>
            public readonly List<string> Steps = new List<string>();
            /// <summary>
            /// Bill number the header save writes onto the bill; 0 is refused at the posting check,
            /// step 1.
            /// </summary>
            public long NewBillNo;

            public VoucherPost()
            {
                // Commands sent through the poster carry this connection string, which
                // PostedVoucher_SendsThePostingListForItsNewBillNo checks.
                ConnectionString = StubConnection;
            }

            protected override void SetDbHelper() { Steps.Add("db"); }
            protected override void BillIndexSave() { Steps.Add("index"); bill.BillNo = NewBillNo; }
            protected override void BillDetailSave() { Steps.Add("details"); }

            /// <summary>
            /// Runs the base begin check first; a non-zero code goes to DealError with the failing
            /// step, rows and details, and only a passing bill records post and sends the posting
            /// list.
            /// </summary>
            public override bool Posting()
            {
                int step = 0;
                System.Data.DataTable rows = new System.Data.DataTable();
                string details = "";
                int val = PostingBeginCheckBillData(ref step, ref rows, System.DateTime.Now, ref details);
                if (val != 0)
                {
                    DealError(val, step, 0, rows, details);
                    return false;
                }
                Steps.Add("post");
                // Uses the poster's shared Db, so this insert is the single command the posting
                // test expects, keyed by the bill number from BillIndexSave.
                new BizCredenceDAL(Db, bill).PostingInsertList(bill.BillNo);
                return true;
            }

            public override bool AgainPosting() { return Posting(); }
        }

        /// <summary>
        /// One detail line, finance 3 with total 100; isDraft 1 makes a draft that is saved only, 0
        /// a bill that is also posted.
        /// </summary>
        private static BizCredenceModel Voucher(int isDraft)
        {
            BizCredenceModel bill = new BizCredenceModel { BillCode = "PZ-001", IsDraft = isDraft };
            bill.Details.Add(new BizCredenceDetail { FinanceID = 3, JTotal = 100 });
            return bill;
        }

        /// <summary>
        /// CustomData is cast to IHashObject here; the cast fails if a result carries anything
        /// else.
        /// </summary>
        private static object Info(IResultData result, string key)
        {
            return ((IHashObject)result.CustomData)[key];
        }

        [Fact]
        public void BillWithoutDetails_IsRefusedBeforeAnythingIsSaved()
        {
            CommandLog.Clear();
            VoucherPost poster = new VoucherPost { NewBillNo = 7 };
            BizCredenceModel bill = Voucher(0);
            // With no details the bill must be refused before the header save, so neither index
            // nor any command may appear.
            bill.Details.Clear();

            IResultData result = poster.Post(bill);

            Assert.False(result.IsSuccess);
            Assert.Contains("没有明细", (string)Info(result, "msg"));
            Assert.DoesNotContain("index", poster.Steps);
            Assert.Empty(CommandLog.Commands);
        }

        [Fact]
        public void Draft_IsSavedButNotPosted()
        {
            VoucherPost poster = new VoucherPost { NewBillNo = 7 };

            IResultData result = poster.Post(Voucher(1));

            Assert.True(result.IsSuccess);
            // No post step: a draft stops after the detail save.
            Assert.Equal(new[] { "db", "index", "details" }, poster.Steps);
            // 7 is NewBillNo, passed back from the header save in the result.
            Assert.Equal(7L, Info(result, "BillNo"));
        }

        [Fact]
        public void PostedVoucher_SendsThePostingListForItsNewBillNo()
        {
            CommandLog.Clear();
            VoucherPost poster = new VoucherPost { NewBillNo = 7 };

            IResultData result = poster.Post(Voucher(0));

            Assert.True(result.IsSuccess);
            Assert.Equal("post", poster.Steps.Last());
            RecordedCommand command = CommandLog.Commands.Single();
            Assert.Contains("INSERT INTO dbo.PD_ListTable", command.CommandText);
            Assert.Equal(StubConnection, command.ConnectionString);
            // The bill number 7 is the insert's only parameter.
            Assert.Equal(new[] { "@BillNo=7" }, command.Parameters.Select(p => p.Key + "=" + p.Value));
        }

        [Fact]
        public void HeaderThatGotNoBillNo_IsRefusedAtThePostingCheck()
        {
            CommandLog.Clear();
            VoucherPost poster = new VoucherPost { NewBillNo = 0 };

            IResultData result = poster.Post(Voucher(0));

            Assert.False(result.IsSuccess);
            // Step 1 is the stage of the posting check that refused the bill.
            Assert.Equal(1, Info(result, "Step"));
            Assert.DoesNotContain("post", poster.Steps);
            Assert.Empty(CommandLog.Commands);
        }

        [Fact]
        public void PostForOS_LeavesTheCallersTransactionOpenAndReportsTheRefusal()
        {
            VoucherPost poster = new VoucherPost { NewBillNo = 0 };
            // The caller owns this transaction; PostForOS must report the refusal without
            // committing or rolling it back.
            using (Task task = new Task(StubConnection))
            {
                task.BeginTransaction();

                IResultData result = poster.PostForOS(Voucher(0), task);

                Assert.False(result.IsSuccess);
                Assert.Contains("还没有保存", (string)Info(result, "msg"));
                Assert.True(task.HasBegunTransaction);
                task.RollbackTransaction();
            }
        }
    }
}
