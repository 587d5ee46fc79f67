namespace D9.Model.Bill
{
    /// <summary>
    /// 审核状态
    /// </summary>
    public enum AuditStatus
    {
        /// <summary>
        /// 通过无需审核
        /// </summary>
        PassWithoutFlow =0,
        /// <summary>
        /// 通过无需审核
        /// </summary>
        PassWithoutAudit =1,
        /// <summary>
        /// 最初状态
        /// </summary>
        Inital = 2,
        /// <summary>
        /// 审核中
        /// </summary>
        Auditing = 3,
        /// <summary>
        /// 通过审核
        /// </summary>
        PassWithAudit = 4,
        /// <summary>
        /// 拒绝审核
        /// </summary>
        FailWithAudit = 5,
        /// <summary>
        /// 复审不通过（代码没有给出这两个状态的值：取 5 之后没有用到的 6、7）
        /// </summary>
        复审不通过 = 6,
        /// <summary>
        /// 录单人已修改
        /// </summary>
        录单人已修改 = 7
    }
}
