/*
 * Web responses are built by the phone response builder, so both endpoints return the same
 * response for the same code, message and data.
 */
using System.Net.Http;

namespace SoltaVel.CodeClass.WebClass
{
    /// <summary>
    /// 网页端接口的返回：与手机端同一格式（ResCode、ResMessage、ResData）
    /// </summary>
    public class PublicParmBackClass
    {
        public static HttpResponseMessage WebBackResult(string reCode, string reMessage, object responseData)
        {
            return SoltaVel.CodeClass.PhoneClass.PublicParmBackClass.PhoneBackResult(reCode, reMessage, responseData);
        }
    }
}
