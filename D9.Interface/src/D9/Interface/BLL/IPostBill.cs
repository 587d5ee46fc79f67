using Galbenia.Web.Script;
using D9.Interface.Model;

namespace D9.Interface.BLL
{
    /// <summary>
    /// 单据保存过账
    /// </summary>
    /// <typeparam name="Tbill">单据模型</typeparam>
    public interface IPostBill<Tbill>
    {
        /// <summary>
        /// 保存
        /// </summary>
        IResultData Post(Tbill bill);

        /// <summary>
        /// 批量过账
        /// </summary>
        IResultData BatchPost(Tbill bill);

        /// <summary>
        /// 重新保存
        /// </summary>
        IResultData AgainPost(Tbill bill);

        /// <summary>
        /// 只过账
        /// </summary>
        IResultData PostOnly(Tbill bill);

        /// <summary>
        /// 获取重新保存串号
        /// </summary>
        string GetAgainInSerial(Tbill bill);

        /// <summary>
        /// 在调用方的连接(和事务)中过账，结果信息放在 CustomData["msg"]
        /// </summary>
        IResultData PostForOS(Tbill bill, DbHelper db);
    }
}
