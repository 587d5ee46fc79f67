namespace D9.Model.Bill
{
    /// <summary>
    /// 单据审批范围方式
    /// </summary>
    public enum AuditRange
    {
        /// <summary>
        /// 所有
        /// </summary>
        ALL=1,
        /// <summary>
        /// 下线审核
        /// </summary>
        Offline = 2,
        /// <summary>
        /// 上线 外面单据
        /// </summary>
        Online=3
    }
}
