namespace D9.Report
{
    /// <summary>
    /// 收款统计的排序字段，即排序字段表中的下标（0 为不排序）
    /// </summary>
    public enum OrderType_charge
    {
        /// <summary>
        /// 按编号（UserCode）
        /// </summary>
        orderByItemCode = 1
    }
}
