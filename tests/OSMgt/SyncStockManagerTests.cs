/*
 * Checks the bill-type rules of SyncStockManager. An allot bill involves more than one warehouse
 * and a sale bill only one. A sale bill is stock-related and a sale order is not.
 */
using D9.BLL.OSMgt;
using D9.Model.Bill;
using Xunit;

namespace D9.Tests.OSMgt
{
    public class SyncStockManagerTests
    {
        [Fact]
        public void AllotBillsSyncBothWarehousesAndOrdersSyncNoStock()
        {
            Assert.True(SyncStockManager.IsMultiWhsBill(BillType.AllotBill));
            Assert.False(SyncStockManager.IsMultiWhsBill(BillType.SaleBill));
            Assert.True(SyncStockManager.IsStockRelatedBill(BillType.SaleBill));
            Assert.False(SyncStockManager.IsStockRelatedBill(BillType.SaleOrderBill));
        }
    }
}
