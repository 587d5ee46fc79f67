/*
 * Reads the raw POST body, parses it as JSON and passes it with the class and method names to
 * PhoneApiManger.PhoneApiHelper. Any exception is logged under "class.method" and turned into a
 * normal response with code "0" and the error message.
 */
using System;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using System.Web.Http;
using Newtonsoft.Json.Linq;
using SoltaVel.CodeClass.PhoneClass;

namespace SoltaVel.Controllers
{
    /// <summary>
    /// 手机接口入口：POST api/PhoneApi/{phoneClass}/{className}，请求体为 JSON，
    /// 交给 PhoneApiManger 调用 MethodClass 中 phoneClass 类的 className 方法
    /// </summary>
    public class PhoneApiController : ApiController
    {
        public static readonly log4net.ILog logError = log4net.LogManager.GetLogger("logerror");

        [HttpPost]
        public async Task<HttpResponseMessage> Post(string phoneClass, string className)
        {
            try
            {
                string body = await Request.Content.ReadAsStringAsync();
                // An empty or whitespace body becomes an empty object. Malformed JSON makes
                // JToken.Parse throw, and the catch returns the parser's message with code "0".
                JToken jsonData = string.IsNullOrWhiteSpace(body) ? new JObject() : JToken.Parse(body);
                return PhoneApiManger.PhoneApiHelper(phoneClass, className, jsonData);
            }
            catch (Exception ex)
            {
                // 方法内的异常经反射调用后包在 TargetInvocationException 中
                Exception error = ex is TargetInvocationException && ex.InnerException != null ? ex.InnerException : ex;
                logError.Error(phoneClass + "." + className, error);
                return PublicParmBackClass.PhoneBackResult("0", error.Message, "");
            }
        }
    }
}
