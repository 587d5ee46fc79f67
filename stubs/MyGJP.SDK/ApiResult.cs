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
    }
}
