using System.Linq;
using Newtonsoft.Json.Linq;
using SoltaVel.CodeClass.PhoneClass;
using SqlServerStub;
using Xunit;

namespace D9.Tests.SoltaVel
{
    public class PhoneApiMangerTests
    {
        [Fact]
        public void Dispatch_RunsTheNamedReportMethodAgainstTheAccountDatabase()
        {
            CommandLog.Clear();
            var body = JObject.Parse("{DbName:'D9Data',BillNumberID:' 42 ',BillType:'CashBill',IsBusiness:'Woolprocess'}");

            var response = PhoneApiManger.PhoneApiHelper("D9PhoneReportClass", "GetBillReportOfBillHead", body);

            var result = JObject.Parse(response.Content.ReadAsStringAsync().Result);
            Assert.Equal("1", (string)result["ResCode"]);
            var command = CommandLog.Commands.Single();
            Assert.Contains("from MF_FeeRecBill a", command.CommandText);
            Assert.Contains("a.IsDraft='0'", command.CommandText);
            Assert.Equal("42", command["@BillNumberID"]);
            Assert.Contains("Initial Catalog=D9Data", command.ConnectionString, System.StringComparison.OrdinalIgnoreCase);
        }
    }
}
