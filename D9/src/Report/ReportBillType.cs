namespace D9.Report
{
    /// <summary>
    /// 报表里单独处理的单据类型（作废单据列表的审核检查跳过它）。代码没有给出它的编号：
    /// 取库存单据组（BillType 的 3xx）中没有用到的 325
    /// </summary>
    public enum ReportBillType
    {
        借出在建 = 325
    }
}
