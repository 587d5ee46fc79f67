namespace D9.BLL.OSMgt
{
    /// <summary>
    /// 定时器类型
    /// </summary>
    public enum TimerType 
    {
        /// <summary>
        /// 同步库存余额
        /// </summary>
        SyncStock = 1,
        /// <summary>
        /// 同步单据
        /// </summary>
        SyncBill=2,
    }
}
