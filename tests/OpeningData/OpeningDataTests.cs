using System.Collections.Generic;
using System.Linq;
using D9.BLL.OpeningData;
using D9.Interface.Model;
using D9.Model;
using D9.Model.Bill;
using D9.Model.OpeningData;
using SqlServerStub;
using StructureMap;
using Xunit;
using D9.Tests.Hosting;

namespace D9.Tests.OpeningData
{
    public class OpeningDataTests
    {
        // Named in tests/App.config with the SQL Server stand-in as its provider.
        private const string StubConnection = TestRequests.StubDb;

        public OpeningDataTests()
        {
            // The application registers ModelRegistry through its scan of "D9.Model".
            ObjectFactory.Container.Configure(x => x.AddRegistry<ModelRegistry>());
            // Clearing the log for each test makes sent[0] the first command of the test itself.
            CommandLog.Clear();
        }

        [Fact]
        public void ArapSaveAsksWhetherTheAccountHasStartedBeforeWritingTheOpeningAmounts()
        {
            OpeningArapBLL bll = new OpeningArapBLL { ConnectionString = StubConnection };

            IResultData result = bll.Modify(new OpeningArapModel { BTypeID = 7, QcAR = 100m, QcBP = 20m });

            Assert.True(result.IsSuccess);
            IList<RecordedCommand> sent = CommandLog.Commands;
            // The account-started check is the first command, before any write.
            Assert.Contains("D9ZtInfo", sent[0].CommandText);
            RecordedCommand save = Assert.Single(sent, c => c.CommandText.Contains("BD_ARAP"));
            Assert.Equal(7, save["@BTypeID"]);
            Assert.Equal(100m, save["@QcAR"]);
            Assert.Equal(20m, save["@QcBP"]);
        }

        [Fact]
        public void StockWithoutDetailsIsSavedAsOneDetailHoldingItsQuantityAmountAndSerials()
        {
            OpeningStockBLL bll = new OpeningStockBLL { ConnectionString = StubConnection };
            OpeningStockModel model = new OpeningStockModel { GoodsID = 3, WhsID = 2, Qty = 2m, Price = 5m, Total = 10m };
            model.Serials.Add(new BillSerial { Serial = "SN-1" });
            model.Serials.Add(new BillSerial { Serial = "SN-2" });

            IResultData result = bll.Modify(model);

            Assert.True(result.IsSuccess);
            IList<RecordedCommand> sent = CommandLog.Commands;
            // The model's Price and Total reach the procedure as CostPrice and CostTotal; Qty
            // keeps its name.
            RecordedCommand detail = Assert.Single(sent, c => c.CommandText == "UP_BD_SaveOpeningGoodsStockDetail");
            Assert.Equal(2m, detail["@Qty"]);
            Assert.Equal(5m, detail["@CostPrice"]);
            Assert.Equal(10m, detail["@CostTotal"]);
            RecordedCommand serials = Assert.Single(sent, c => c.CommandText.Contains("BD_OpeningSerial"));
            // Both serials go into one command as numbered parameters, @Serial0 and @Serial1, in
            // the order they were added to the model.
            Assert.Equal("SN-1", serials["@Serial0"]);
            Assert.Equal("SN-2", serials["@Serial1"]);
        }
    }
}
