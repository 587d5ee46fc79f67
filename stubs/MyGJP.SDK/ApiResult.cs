// Stands in for MyGJP.SDK.ApiResult of the shop platform SDK: what one call gave back.
using Galbenia.Web.Script;

namespace MyGJP.SDK
{
    /// <summary>
    /// 接口调用结果：P_Code 为处理结果，Dzt_Code 为平台的业务代码(0 为成功)，
    /// ResultData 为平台的应答(没有应答时为 null)，ErrorMsg 为失败原因
    /// </summary>
    public class ApiResult
    {
        public ProcessCode P_Code { get; set; }

        public int Dzt_Code { get; set; }

        public string ErrorMsg { get; set; }

        public IHashObject ResultData { get; set; }

        /// <summary>
        /// 平台的应答；没有应答时为 code 与 msg 两项的错误应答
        /// </summary>
        internal IHashObject ToReply()
        {
            if (ResultData != null)
            {
                return ResultData;
            }
            IHashObject reply = new HashObject();
            reply["code"] = Dzt_Code;
            reply["msg"] = ErrorMsg;
            return reply;
        }
    }
}
