// Stands in for the transport of the shop platform SDK. No platform service is reachable from
// here: every call answers with a network failure and nothing is sent.
namespace MyGJP.SDK
{
    internal static class ApiClient
    {
        /// <summary>
        /// 调用平台接口 method；平台服务不可达，应答为网络异常，没有应答数据
        /// </summary>
        internal static ApiResult Call(string method, object param)
        {
            ApiResult result = new ApiResult();
            result.P_Code = ProcessCode.NetworkError;
            result.Dzt_Code = (int)ProcessCode.NetworkError;
            result.ErrorMsg = string.Format("无法连接网店平台服务，接口 {0} 未调用", method);
            result.ResultData = null;
            return result;
        }
    }
}
