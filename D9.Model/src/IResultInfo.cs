namespace D9.Model
{
    /// <summary>
    /// 返回数据结构
    /// </summary>
    public interface IResultInfo
    {
        /// <summary>
        /// 错误信息
        /// </summary>
        string Msg { get; set; }

        /// <summary>
        /// 错误代码
        /// </summary>
        int Code { get; set; }

        /// <summary>
        /// 数据
        /// </summary>
        object Data { get; set; }
    }
}
