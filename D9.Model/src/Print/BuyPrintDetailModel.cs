namespace D9.Model.Print
{
    /// <summary>
    /// 采购入库单打印的明细（UP_PD_BuyBillPrint 的第二个结果集的一行）
    /// </summary>
    public class BuyPrintDetailModel : PrintDetailModel
    {
    }
}
