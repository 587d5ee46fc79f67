namespace D9.Model.Print
{
    /// <summary>
    /// 采购入库单打印的表头（UP_PD_BuyBillPrint 的第一个结果集的一行）
    /// </summary>
    public class BuyPrintIndexModel : PrintIndexModel
    {
    }
}
