/*
 * HTTP endpoint that passes posted form fields to ApiManger and writes its JSON reply. After base
 * initialization it sets GB2312 decoding for the request. It answers non-POST calls with a logged
 * fixed notice, and for POST it sends the whole form to ApiManger.Execute. Exceptions raised
 * outside Execute, during setup or while writing, are caught here and answered with a JSON
 * ErrorResponse.
 */
using System;
using System.Text;
using System.Web;
using Galbenia.Task;
using Galbenia.Web.Script;
using D9.ApiUtils;
using D9.ApiUtils.Utils;
using Newtonsoft.Json;
using D9.ApiUtils.Model;

namespace D9.Api
{
    public class Entrance : BinaryContent
    {
        public Entrance()
        {

        }

        public override void Initialize()
        {
            try
            {
                base.Initialize();

                // Set before Request.Form is first read, so the form values are decoded as GB2312.
                Request.ContentEncoding = Encoding.GetEncoding("gb2312");
                System.Collections.Specialized.NameValueCollection readOnlyCollection = Request.Form;

                if (!Context.Request.HttpMethod.ToUpper().Equals("POST"))
                {
                    ApiLogs.DebugFormat("{0},通过{1}调用了Entrance方法", ApiHelper.GetReqeustIP(Context.Request), Context.Request.HttpMethod);
                    Response.Write("该地址作为管家婆 D9的授权URL访问地址，请注意保持授权信息一致，请勿非法操作!");
                    End();
                    return;
                }
                string method = readOnlyCollection["method"];

                ApiManger apiManger = new ApiManger();
                string result = apiManger.Execute(Request.Form);

                // Clearing discards anything buffered earlier, so the body holds only the JSON
                // text.
                Response.Clear();
                Response.ContentType = "text/json";
                Response.Write(result);
            }
            catch (Exception ex)
            {

                var errorResult = new ApiUtils.Model.ErrorResponse
                {
                    Status = (int)ApiUtils.Model.ResultEnumType.Failed,
                    code = (int)ApiUtils.Model.ApiResultCode.Exception,
                    msg = ex.Message,
                };

                string result = JsonConvert.SerializeObject(errorResult);

                Response.Clear();
                Response.ContentType = "text/json";
                Response.Write(result);
            }
            End();
            return;
        }
    }
}
