namespace D9.Model.SysSet
{
    /// <summary>
    /// 成本核算方法
    /// </summary>
    public enum CostMethod
    {
        /// <summary>
        /// 初始化
        /// </summary>
        [EnumDescription("")]
        None=0,
        /// <summary>
        /// 成本核算方法
        /// </summary>
        [EnumDescription("移动加权平均")]
        Average=1,
        /// <summary>
        /// 成本核算方法
        /// </summary>
        [EnumDescription("手工指定")]
        Appoint=2,
        /// <summary>
        /// 成本核算方法
        /// </summary>
        [EnumDescription("按商品设置")]
        ByGoods=3
    }
}
