/*
 * Overflow reports reuse every save and check of MinusStockBillBLL under their own plugin name;
 * only the comment text differs.
 */
namespace D9.BLL.Bill.Stock
{
    /// <summary>
    /// 报溢单的保存过账（过账管理按单据类型名 PlusStockBill 取得）：与报损单同一个模型、同一种保存和检查
    /// </summary>
    [StructureMap.Pluggable("PlusStockBill")]
    public class PlusStockBillBLL : MinusStockBillBLL
    {
        protected override string AutoCreateComment()
        {
            // Needs one detail line. Goods A entered by clerk C gives 报溢【A】等：C.
            return string.Format("报溢【{0}】等：{1}", bill.Details[0].GoodsName, bill.ElyName);
        }
    }
}
