namespace D9.BLL.OpeningData
{
    /// <summary>
    /// 期初数据的类型
    /// </summary>
    public enum OpeningDataType
    {
        /// <summary>
        /// 没有类型
        /// </summary>
        None=0,
        /// <summary>
        /// 库存期初
        /// </summary>
        Stock=1,
        /// <summary>
        /// 往来账期初
        /// </summary>
        Arap,
        /// <summary>
        /// 科目期初
        /// </summary>
        Finance,
    }
}
