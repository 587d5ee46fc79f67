/*
 * Web endpoint that sets the request encoding to GB2312. For any non-POST call it logs the
 * caller's IP and HTTP method, writes a fixed notice and ends the response.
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
using System.Collections.Specialized;

namespace D9.Api
{
    public class Notify : BinaryContent
    {
        public Notify()
        {

        }

        public override void Initialize()
        {
            // Set before Request.Form is read on the next line, so form values are decoded as
            // GB2312.
            Request.ContentEncoding = Encoding.GetEncoding("gb2312");
            NameValueCollection readOnlyCollection = Request.Form;

            if (!Context.Request.HttpMethod.ToUpper().Equals("POST"))
            {
                ApiLogs.DebugFormat("{0},通过{1}调用了Entrance方法", ApiHelper.GetReqeustIP(Context.Request), Context.Request.HttpMethod);
                Response.Write("该地址作为管家婆 D9的授权URL访问地址，请注意保持授权信息一致，请勿非法操作!");
                End();
                return;
            }
        }
    }
}
