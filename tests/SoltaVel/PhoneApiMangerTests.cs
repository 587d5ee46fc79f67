/*
 * Calls PhoneApiManger.PhoneApiHelper through PhoneApiRun, naming a class and a method with JSON
 * arguments, and checks the SQL it sends. DbName chooses the catalog of the connection. The
 * optional parent and keyword arguments add their filters to the query or leave them out.
 */
using System.Linq;
using Xunit;

namespace D9.Tests.SoltaVel
{
    public class PhoneApiMangerTests
    {
        [Fact]
        public void Dispatch_RunsTheNamedReportMethodAgainstTheAccountDatabase()
        {
            var run = PhoneApiRun.Call("D9PhoneReportClass", "GetBillReportOfBillHead",
                "{DbName:'D9Data',BillNumberID:' 42 ',BillType:'CashBill',IsBusiness:'Woolprocess'}");

            // A ResCode of "1" is the answer's success code.
            Assert.Equal("1", (string)run.Response["ResCode"]);
            var command = run.Commands.Single();
            Assert.Contains("from MF_FeeRecBill a", command.CommandText);
            Assert.Contains("a.IsDraft='0'", command.CommandText);
            // The bill number is sent trimmed of its spaces.
            Assert.Equal("42", command["@BillNumberID"]);
            Assert.Contains("Initial Catalog=D9Data", command.ConnectionString, System.StringComparison.OrdinalIgnoreCase);
        }

        [Fact]
        public void Dispatch_GoodsListWithoutKeyword_ListsTheGoodsOfTheType()
        {
            var run = PhoneApiRun.Call("D9PhoneMiniProgram", "GetPtypeList", "{DbName:'D9Data',CountNub:'1',Parid:'00001'}");

            var command = run.Commands.Single();
            Assert.Contains("a.ParID=@Parid", command.CommandText);
            // With no keyword, the query has no LIKE filter on UserCode.
            Assert.DoesNotContain("LIKE @UserCode", command.CommandText);
        }

        [Fact]
        public void Dispatch_EmployeeListWithParentAndKeyword_KeepsBothFilters()
        {
            // Here the parent arrives as @ParID rather than @Parid, and the keyword is sent as
            // @SearchStr.
            var run = PhoneApiRun.Call("D9PhoneMiniProgram", "GetEmployeeList", "{DbName:'D9Data',CountNub:'1',ParId:'00001',UserCode:'张'}");

            var command = run.Commands.Single();
            Assert.Contains("a.ParID=@ParID", command.CommandText);
            Assert.Contains("a.UserCode LIKE @SearchStr", command.CommandText);
        }
    }
}
