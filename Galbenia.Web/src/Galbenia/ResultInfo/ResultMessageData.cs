/*
 * A success flag plus message text. IsSuccess starts false, and Success only ever sets it to true.
 */
namespace Galbenia.ResultInfo
{
    /// <summary>
    /// 操作结果：是否成功及提示信息，返回给客户端。
    /// </summary>
    public class ResultMessageData
    {
        public bool IsSuccess { get; set; }

        public string Message { get; set; }

        /// <summary>
        /// 标记为成功。
        /// </summary>
        public void Success()
        {
            IsSuccess = true;
        }
    }
}
