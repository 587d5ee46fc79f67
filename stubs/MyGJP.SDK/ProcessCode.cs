// Stands in for MyGJP.SDK.ProcessCode of the shop platform SDK: the outcome of a call.
namespace MyGJP.SDK
{
    /// <summary>
    /// 接口调用的处理结果；成功的几种写法是同一个值 0
    /// </summary>
    public enum ProcessCode
    {
        成功 = 0,
        Success = 0,
        SUCCESS = 0,
        OK = 0,
        Normal = 0,
        CommonSuccess = 0,

        /// <summary>
        /// 网络异常：平台服务没有应答
        /// </summary>
        NetworkError = -1
    }
}
