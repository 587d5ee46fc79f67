/*
 * Builds the common phone API reply: a JSON object with ResCode, ResMessage and ResData keys, sent
 * as UTF-8 application/json content.
 */
using System;
using System.Collections.Generic;
using System.Web;
using Newtonsoft.Json;
using System.Net.Http;
using System.Text;

namespace SoltaVel.CodeClass.PhoneClass
{
    public class PublicParmBackClass
    {
        public static HttpResponseMessage PhoneBackResult(String reCode, String reMessage, object responseData)
        {
            Dictionary<string, object> phoneApiDevic = new Dictionary<string, object>();
            phoneApiDevic.Add("ResCode", reCode);
            phoneApiDevic.Add("ResMessage", reMessage);
            phoneApiDevic.Add("ResData", responseData);
            string jsonData = JsonConvert.SerializeObject(phoneApiDevic);

            // Only Content is set, so the status code stays at the HttpResponseMessage default of
            // 200 OK whatever reCode holds.
            return new HttpResponseMessage { Content = new StringContent(jsonData, Encoding.GetEncoding("UTF-8"), "application/json") };

        }
    }
}
