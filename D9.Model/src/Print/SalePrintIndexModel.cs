namespace D9.Model.Print
{
    /// <summary>
    /// 销售出库单打印的表头（UP_PD_SellBillPrint 的第一个结果集的一行）
    /// </summary>
    public class SalePrintIndexModel : PrintIndexModel
    {
    }
}
