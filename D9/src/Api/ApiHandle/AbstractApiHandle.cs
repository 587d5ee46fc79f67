/*
 * Base class for the API handlers. Execute checks the request signature with DoCheckSign, runs the
 * subclass's DoExecute and serialises the resulting ApiResponse to JSON with Json.NET. Any
 * exception on that path is logged with its stack trace and turned into an ErrorResponse that
 * carries a code and a message, so callers get a JSON string instead of an exception.
 * GetClassInstance maps a method name to a handler type through ApiRegisterClassType, so Register
 * must have filled that registry first.
 */
using D9.ApiUtils;
using D9.ApiUtils.Model;
using D9.ApiUtils.Utils;
using Newtonsoft.Json;
using System;

namespace D9.Api.ApiHandle
{
    public abstract class AbstractApiHandle
    {
        /// <summary>
        /// Each handler implements this. It runs only after the signature check has passed, and
        /// Execute serialises whatever it returns.
        /// </summary>
        protected abstract ApiResponse DoExecute();

        /// <summary>
        /// Request parameters by name. DoCheckSign removes entries from this collection and writes
        /// them back, and each handler reads its inputs from it.
        /// </summary>
        protected ApiNameValueCollection apiParams;

        /// <summary>
        /// These three fields are filled by DoCheckSign from the request's format, sign and
        /// appsecret parameters.
        /// </summary>
        protected string format;
        protected string sign;
        protected string appsecret;

        /// <summary>
        /// Message templates: string.Format puts the parameter name into {0}.
        /// </summary>
        protected const string MISSING = "缺少必填参数: {0}.";
        protected const string EMPTY = "必填参数: {0} 为空.";
        protected const string INVALID = "无效的参数值: {0}.";

        internal AbstractApiHandle(ApiNameValueCollection apiParams)
        {
            this.apiParams = apiParams;
        }

        /// <summary>
        /// Throws ApiException with ServiceNotSuppored when the name is not registered. That
        /// includes every name before Register has run, because the registry starts empty.
        /// </summary>
        internal static Type GetClassInstance(string methodName)
        {
            Type t = null;
            if (ApiRegisterClassType.TryGetValue(methodName, out t))
            {
                return t;
            }
            else
            {
                throw new ApiException(ApiResultCode.ServiceNotSuppored, "不支持" + methodName + "方法");
            }
        }

        internal string Execute()
        {
            try
            {
                DoCheckSign();

                return ConvertToJson(DoExecute());
            }
            catch (ApiException ex)
            {
                ApiLogs.Error(string.Format("接口系统错误：{0}", ex.StackTrace));
                return ConvertToJson(CreateErrorResponse(ex));
            }
            catch (Exception ex)
            {
                ApiLogs.Error(string.Format("接口系统错误：{0}", ex.StackTrace));
                return ConvertToJson(CreateErrorResponse(new ApiException(ApiResultCode.SystemException, ex.Message)));
            }
        }

        /// <summary>
        /// Rejects a request that has no appkey entry as ParameterMissing, and one whose appkey is
        /// null or empty as ParameterError.
        /// </summary>
        protected virtual void DoCheckParameters()
        {
            if (!this.apiParams.ContainsKey("appkey"))
            {
                throw new ApiException(ApiResultCode.ParameterMissing, string.Format(MISSING, "appkey"));
            }

            string appKey = string.Empty;
            this.apiParams.TryGetValue("appkey", out appKey);

            if (string.IsNullOrEmpty(appKey))
            {
                throw new ApiException(ApiResultCode.ParameterError, string.Format(EMPTY, "appkey"));
            }

            string customerKey = this.apiParams["appkey"];
        }

        protected virtual void DoCheckSign()
        {
            string timestamp = "";
            this.apiParams.TryGetValue("timestamp", out timestamp);
            DateTime d = DateTime.Now;
            // Accepts a timestamp within ten minutes either side of local server time. For
            // example, at 12:00 a value of 11:52 passes and 11:49 fails. A timestamp that cannot
            // be parsed makes DateTime.Parse throw, and Execute reports that as SystemException.
            if (DateTime.Parse(timestamp) < d.AddMinutes(-10) || DateTime.Parse(timestamp) > d.AddMinutes(10))
            {
                throw new ApiException(ApiResultCode.ParameterInvalid, string.Format(INVALID, "timestamp"));
            }

            this.apiParams.TryGetValue("format", out this.format);

            this.apiParams.TryGetValue("sign", out this.sign);
            // The sign entry is taken out before the digest is computed, so the signature does not
            // cover itself.
            this.apiParams.Remove("sign");

            string method = string.Empty;
            this.apiParams.TryGetValue("method", out method);

            this.appsecret = this.apiParams["appsecret"];
            // The digest covers the remaining parameters and uses the appsecret sent in the same
            // request. It must equal the received sign exactly under ordinal string comparison.
            string digest = ApiHelper.CreateSign(this.apiParams, this.appsecret, true);
            if (!digest.Equals(this.sign))
            {
                throw new ApiException(ApiResultCode.SignError, string.Format(INVALID, "sign"));
            }
            // Puts sign back, now equal to the received value, and rewrites appsecret, so
            // DoExecute sees the full parameter set again.
            this.apiParams["sign"] = digest;
            this.apiParams["appsecret"] = this.appsecret;
        }

        private string ConvertToJson(ApiResponse response)
        {
            return JsonConvert.SerializeObject(response);
        }

        private ApiResponse CreateErrorResponse(ApiException ex)
        {
            ErrorResponse response = new ErrorResponse();
            response.code = ex.ErrorCode;
            response.msg = ex.ErrorMsg;
            return response;
        }
    }
}
