// Stands in for WeiXinGraspSdk.HttpService of the WeChat Pay SDK: the address of the client of the
// current request.
using System.Web;

namespace WeiXinGraspSdk
{
    public static class HttpService
    {
        /// <summary>
        /// 当前请求的客户端地址：经代理时取 X-Forwarded-For 的第一个地址；不在请求中时为空串
        /// </summary>
        public static string GetIP()
        {
            HttpContext context = HttpContext.Current;
            if (context == null)
            {
                return string.Empty;
            }
            string forwarded = context.Request.Headers["X-Forwarded-For"];
            if (!string.IsNullOrEmpty(forwarded))
            {
                return forwarded.Split(',')[0].Trim();
            }
            return context.Request.UserHostAddress ?? string.Empty;
        }
    }
}
