namespace D9.Model.Print
{
    /// <summary>
    /// 销售出库单打印的明细（UP_PD_SellBillPrint 的第二个结果集的一行）
    /// </summary>
    public class SalePrintDetailModel : PrintDetailModel
    {
    }
}
