namespace D9.Model.Bill
{
    /// <summary>
    /// 单据状态（单据表的 IsDraft 列）：确认生效的订单为 0，取消确认后回到 1
    /// </summary>
    public enum BillStatus
    {
        /// <summary>
        /// 草稿（未确认）
        /// </summary>
        DraftUse = 1
    }
}
