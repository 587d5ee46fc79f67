/*
 * Tests the base-data business classes directly against the StubDb connection, reading back what
 * reached the database through CommandLog. Each test clears the log first, so its assertions see
 * only its own commands. The area test also registers a canned table in StubAnswers and clears it
 * in a finally block, so later tests are not answered by it. The constructor registers
 * ModelRegistry in the StructureMap container before any business class is built.
 */
using System.Data;
using System.Linq;
using D9.BLL.BaseInfo;
using D9.BLL.BaseInfo.BtypeInfo;
using D9.BLL.BaseInfo.Etype;
using D9.Interface.Model;
using D9.Model;
using D9.Model.BaseInfo;
using SqlServerStub;
using Xunit;
using D9.Tests.Hosting;

namespace D9.Tests.BaseInfo
{
    public class BaseInfoSaveTests
    {
        // Named in tests/App.config with the SQL Server stand-in as its provider.
        private const string StubConnection = TestRequests.StubDb;

        /// <summary>
        /// xUnit makes a new instance of the class for every test, so this registration runs before
        /// each of them.
        /// </summary>
        public BaseInfoSaveTests()
        {
            // The application registers ModelRegistry through its scan of "D9.Model".
            StructureMap.ObjectFactory.Container.Configure(x => x.AddRegistry<ModelRegistry>());
        }

        [Fact]
        public void NewEmployee_IsCheckedForItsCodeThenSavedWithItsValuesAsParameters()
        {
            CommandLog.Clear();
            EtypeBLL bll = new EtypeBLL { ConnectionString = StubConnection };

            IResultData result = bll.Add(new EtypeModel { ElyCode = "E01", ElyName = "王五", DeptId = 3 });

            Assert.True(result.IsSuccess);
            // The uniqueness check runs with @ID=0, the id of an employee not yet saved, so
            // ElyID<>@ID excludes no existing row and any employee already coded E01 would count
            // as a clash.
            RecordedCommand check = CommandLog.Commands.First();
            Assert.Contains("FROM dbo.BD_Employee WHERE ElyCode=@Code AND ElyID<>@ID", check.CommandText);
            Assert.Equal(new[] { "@Code=E01", "@ID=0" }, check.Parameters.Select(p => p.Key + "=" + p.Value));
            RecordedCommand save = CommandLog.Commands.Last();
            Assert.Equal("UP_BD_SaveEtype", save.CommandText);
            Assert.Equal(System.Data.CommandType.StoredProcedure, save.CommandType);
            // Parameter names are compared without a leading @, so the checks hold whichever way
            // the parameters were named.
            var values = save.Parameters.ToDictionary(p => p.Key.TrimStart('@'), p => p.Value);
            Assert.Equal("E01", values["ElyCode"]);
            Assert.Equal("王五", values["ElyName"]);
            // Equal compares as object here, so DeptId must arrive as a boxed int; a long holding
            // 3 would not be equal.
            Assert.Equal(3, values["DeptId"]);
        }

        [Fact]
        public void IncomeItemOutsideOtherIncome_IsRefused()
        {
            CommandLog.Clear();
            BDFinanceBLL bll = new BDFinanceBLL { ConnectionString = StubConnection };
            BDFinanceModel item = new BDFinanceModel { FinanceID = 20, ParID = 10, Lvl = 3, Path = "000020000100001", FinanceName = "销售收入" };

            IResultData result = bll.BeforeCheck(item, new ActionType { action = "edit", actionName = "修改" });

            Assert.False(result.IsSuccess);
            Assert.Contains("只允许对【其它收入】的下级进行操作", result.ExResult.Message);
            // Single also shows that the refusal came after the usage check and before any other
            // command was sent.
            Assert.Equal("UP_BD_CheckUsed", CommandLog.Commands.Single().CommandText);
        }

        [Fact]
        public void AreaWithChildAreas_IsNotDeleted()
        {
            CommandLog.Clear();
            DataTable children = new DataTable();
            children.Columns.Add("Count", typeof(int));
            children.Rows.Add(1);
            // A one-row table with Count 1 answers the child-area query, so area 5 looks as if it
            // has a child.
            StubAnswers.Add("FROM dbo.BD_Area WHERE ParID=@TypeID", children);
            try
            {
                IResultData result = new AreaTypeBLL { ConnectionString = StubConnection }.Delete(new AreaTypeModel { AreaID = 5, ParID = 1 });

                Assert.False(result.IsSuccess);
                Assert.DoesNotContain(CommandLog.Commands, c => c.CommandText.Contains("delete from BD_Area"));
            }
            finally
            {
                StubAnswers.Clear();
            }
        }
    }
}
