/*
 * Dispatches a form-posted API call to a handler and returns a JSON string. Execute wraps the raw
 * form values and requires sign, timestamp and method to be present and non-empty. It then uses
 * the method value to look up a handler type, builds that handler with the wrapped parameters and
 * returns its output. Failures on this path become a serialized ErrorResponse, so they do not
 * escape to the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

using D9.Api.ApiHandle;
using D9.ApiUtils;
using D9.ApiUtils.Utils;

using Newtonsoft.Json;
using Galbenia.Task;

namespace D9.Api
{
    public class ApiManger
    {
        public const String FORMAT_XML = "json";

        private string format = FORMAT_XML;

        /// <summary>
        /// Set from the request on each Execute call, so an instance holds the method name of its
        /// most recent call.
        /// </summary>
        private string method = string.Empty;

        Dictionary<string, Type> classDictionary = new Dictionary<string, Type>();

        public ApiManger()
        {
        }

        /// <summary>
        /// API透传
        /// </summary>
        public string Execute(System.Collections.Specialized.NameValueCollection requestParam)
        {
            try
            {
                ApiNameValueCollection commPublicParams = new ApiNameValueCollection(requestParam);                

                // Validation runs before the lookup, so the method name passed to GetClassInstance
                // below is known to be non-empty.
                CheckCommParamExists(commPublicParams);

                commPublicParams.TryGetValue("method", out method);

                // The handler is built through its constructor that takes the parameter
                // collection, and that handler then produces the response text.
                var result = Activator.CreateInstance(AbstractApiHandle.GetClassInstance(method), commPublicParams) as AbstractApiHandle;

                return result.Execute();
            }
            catch (ApiException ex)
            {
                // Expected API errors keep their own code and message and are logged at error
                // level.
                ApiLogs.Error(ex);
                var errorResult = new ApiUtils.Model.ErrorResponse
                {
                    Status = (int)ApiUtils.Model.ResultEnumType.Failed,
                    code = ex.ErrorCode,
                    msg = ex.ErrorMsg,
                };
                return JsonConvert.SerializeObject(errorResult);
            }
            catch (Exception ex)
            {
                // Any other exception is logged as fatal and reported with the generic Exception
                // result code plus the exception's own message.
                ApiLogs.Fatal(ex);
                var errorResult = new ApiUtils.Model.ErrorResponse
                {
                    Status = (int)ApiUtils.Model.ResultEnumType.Failed,
                    code = (int)ApiUtils.Model.ApiResultCode.Exception,
                    msg = ex.Message,
                };
                return JsonConvert.SerializeObject(errorResult);
            }
        }

        private void CheckCommParamExists(ApiNameValueCollection txtParams)
        {
            // A null or empty collection fails with NotRequestParam before any named parameter is
            // checked.
            if (txtParams == null || txtParams.Count <= 0)
            {
                throw new ApiException(ApiUtils.Model.ApiResultCode.NotRequestParam);
            }
            string[] CommPublicParams = { "sign", "timestamp", "method" };

            CheckSpecificParamExists(txtParams, CommPublicParams);
        }

        private void CheckSpecificParamExists(ApiNameValueCollection txtParams, string[] Params)
        {
            string msgNotRequestParam = "必填参数不存在:{0}";
            string msgNotRequestParamValue = "必填参数:{0}为空";

            string paramvalue = string.Empty;

            foreach (string param in Params)
            {
                // A missing key is reported with the SignError code and a "required parameter
                // missing" message. A key that is present with a null or empty value is reported
                // below with NotRequestParam. The first failing name in array order wins: if both
                // sign and method are absent, only sign is reported.
                if (!txtParams.ContainsKey(param))
                {
                    throw new ApiException(ApiUtils.Model.ApiResultCode.SignError, string.Format(msgNotRequestParam, param));
                }

                paramvalue = string.Empty;
                txtParams.TryGetValue(param, out paramvalue);
                if (string.IsNullOrEmpty(paramvalue))
                {
                    throw new ApiException(ApiUtils.Model.ApiResultCode.NotRequestParam, string.Format(msgNotRequestParamValue, param));
                }
            }
        }
    }
}
