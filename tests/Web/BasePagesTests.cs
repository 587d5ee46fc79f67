/*
 * Runs two base pages' server code inside a signed-in request. The constructor registers
 * ModelRegistry, clears the command log and signs in through PagesTests.SignIn, which sets
 * HttpContext.Current; Dispose clears it, so no session carries into the next test. One test reads
 * the decimal-place settings twice and checks that they come back as one object after one set of
 * queries; the other saves a counterparty and checks the procedures it runs.
 */
using System;
using System.Linq;
using System.Web;
using D9.Base;
using D9.Common;
using D9.Model;
using D9.Model.BaseInfo;
using SqlServerStub;
using Xunit;
using D9.Tests.Hosting;

namespace D9.Tests.Web
{
    public class BasePagesTests : IDisposable
    {
        // The account database PagesTests.SignIn puts in the session (the SQL Server stand-in).
        private const string AccountDb = TestRequests.StubDb;

        public BasePagesTests()
        {
            StructureMap.ObjectFactory.Container.Configure(x => x.AddRegistry<ModelRegistry>());
            CommandLog.Clear();
            PagesTests.SignIn();
        }

        public void Dispose()
        {
            HttpContext.Current = null;
        }

        [Fact]
        public void DecimalPlaces_AreReadOncePerSessionByName_AndDefaultToTwoWithoutZeroFill()
        {
            NewD9Settings first = D9DitSettingsSession.GetDitSessionValue();
            NewD9Settings second = D9DitSettingsSession.GetDitSessionValue();

            // The second call hands back the very object of the first, and the count of ten below
            // covers both calls.
            Assert.Same(first, second);
            Assert.Equal(2, first.PriceDit);
            Assert.Equal(2, first.TaxRateDit);
            Assert.False(first.IsQtyZeroFill);
            var asked = CommandLog.Commands.Where(c => c.CommandText.Contains("SS_OtherCfg")).ToList();
            Assert.Equal(10, asked.Count);
            Assert.All(asked, c => Assert.Equal(AccountDb, c.ConnectionString));
            // Each setting is asked for by name through a cfgname parameter, with or without its @
            // prefix.
            Assert.Contains(asked, c => c.Parameters.Any(p => p.Key.TrimStart('@') == "cfgname" && (string)p.Value == "QtyDit"));
        }

        [Fact]
        public void CounterpartyEdit_Save_SavesThroughItsProcedureThenRecordsANewCounterparty()
        {
            var result = new BtypeEdit().Save(new BtypeModel { BTypeCode = "C01", BTypeName = "客户一" });

            Assert.True(result.IsSuccess);
            Assert.Contains(CommandLog.Commands, c => c.CommandText == "UP_BD_SaveBtype");
            // Last command, so the operation record is written after the save procedure.
            RecordedCommand record = CommandLog.Commands.Last();
            Assert.Equal("UP_BD_WriteOperatedRecord", record.CommandText);
            var values = record.Parameters.ToDictionary(p => p.Key.TrimStart('@'), p => p.Value);
            Assert.Equal("B", values["BaseType"]);
            Assert.Equal("New", values["OperateType"]);
            Assert.Equal(0, values["IfParentClass"]);
        }
    }
}
