/*
 * Builds REST requests for a cloud relational-database service, has them signed and sent, and
 * returns the status code, body and any error fields as an HUAWEIRDSAPIResult. A caller passes the
 * name of a static builder method and its arguments to HWRDSHttpRequest. That method copies
 * project, instance and key settings from the static ServerInfo into static fields, calls the
 * builder by reflection, has the shared signer turn the HttpRequest into an HttpWebRequest, and
 * sends it. The builders read those static fields, so they rely on this setup running first, and
 * concurrent calls share the same state.
 */
using Galbenia.Logging;
using Galbenia.Web.Script;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Web.Script.Serialization;
using D9.Model.D9Master;


namespace D9.DAL.Master.HUAWEIRDS
{
    public class HUAWEIRDSOperation
    {
        /// <summary>
        /// Must be filled before HWRDSHttpRequest runs, since that method copies from it without
        /// any checks.
        /// </summary>
        public static ServerInfoModel ServerInfo = new ServerInfoModel();
        /// <summary>
        /// 签名器
        /// </summary>
        public static Signer signer = new Signer();
        /// <summary>
        /// Overwritten from ServerInfo at the start of each HWRDSHttpRequest call, then read by the
        /// builders to form URLs and bodies.
        /// </summary>
        public static string projectid = "";
        public static string instancesid = "";
        public static string url = "";
        #region 华为RDS 调用
        /// <summary>
        /// 华为RDS 调用
        /// </summary>
        /// <param name="methodName">请求方法名 ,如APPLY</param>
        /// <param name="apiparams">参数数组，和方法名一一对应，参数仅限string,int,long</param>
        /// <param name="type">请求类型</param>
        public static HUAWEIRDSAPIResult HWRDSHttpRequest(string methodName, object[] apiparams, string type = "POST")
        {
            string feedBody = "";
            // These assignments must come before the reflective call below, because the builders
            // read projectid and instancesid while forming the request.
            projectid = ServerInfo.ProjectID;
            instancesid = ServerInfo.InstanceID;
            signer.Key = ServerInfo.AccessKeyId;
            signer.Secret = ServerInfo.SecretAccessKey;
            var result = new HUAWEIRDSAPIResult();
            // ServicePointManager is process-wide, so this protocol list also applies to every
            // later HttpWebRequest in the application domain.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;//启用大多类型的安全协议
            // Calls the public method named methodName with apiparams, whose count and types must
            // match it: ListBackups takes none, RestoreExistInstance one string. An unknown name
            // or mismatched arguments throws here, before the try block, so the exception reaches
            // the caller instead of a result.
            HttpRequest r = (HttpRequest)typeof(HUAWEIRDSOperation).GetMethod(methodName).Invoke(new HUAWEIRDSOperation(), apiparams);
            HttpWebRequest resultWebRequest = signer.Sign(r);

            try
            {
                // Only a POST, compared case-insensitively, writes r.body to the request stream;
                // any other type sends no body.
                if (type.ToUpper() == "POST")
                {
                    StreamWriter wreader = new StreamWriter(resultWebRequest.GetRequestStream());
                    wreader.Write(r.body);
                    wreader.Flush();

                }

                // GetResponse throws WebException for HTTP error statuses as well as for
                // connection failures, so both cases end in the catch block.
                HttpWebResponse response = (HttpWebResponse)resultWebRequest.GetResponse();

                feedBody = new StreamReader(response.GetResponseStream()).ReadToEnd();
                result.StatusCode = (int)response.StatusCode;
                result.Data = feedBody;
            }
            catch (WebException we)
            {
                HttpWebResponse errResponse = (HttpWebResponse)we.Response;

                // With a response, its body is parsed as a JSON object and missing error_msg or
                // error_code become ""; a 400 reply of {"error_code":"X"} gives StatusCode 400,
                // ErrorCode "X" and ErrorMsg "".
                if (errResponse != null)
                {
                    result.StatusCode = (int)errResponse.StatusCode;
                    result.Data = feedBody;
                    feedBody = new StreamReader(errResponse.GetResponseStream()).ReadToEnd();
                    JObject jsonObj = (JObject)JsonConvert.DeserializeObject(feedBody);
                    result.ErrInfo.ErrorMsg = jsonObj["error_msg"]==null ?"": jsonObj["error_msg"].ToString();
                    result.ErrInfo.ErrorCode = jsonObj["error_code"] == null ? "" : jsonObj["error_code"].ToString();
                    Log.Error("华为云RDS错误：" + methodName + "_" + result.StatusCode+ "_" + result.ErrInfo.ErrorCode + "_" + result.ErrInfo.ErrorMsg);
                }
                else
                {
                    // Without a response, such as an unreachable host, StatusCode stays 0,
                    // ErrorCode is "-1" and ErrorMsg holds the exception message.
                    result.ErrInfo.ErrorMsg = we.Message;
                    result.ErrInfo.ErrorCode = "-1";
                    Log.Error("华为云RDS错误：" + methodName + "_" + result.ErrInfo.ErrorCode+ "_" + result.ErrInfo.ErrorMsg);
                }
            }
            return result;
        }

        /// <summary>
        ///创建数据库
        /// </summary>
        /// <returns></returns>
        public static HttpRequest CreateDb()
        {
            //uri:POST https://{Endpoint}/v3/{project_id}/instances/{instance_id}/database
            Uri url = new Uri("https://" + HUAWEIRDSOperation.url + "/v3/" + projectid + "/instances/" + instancesid + "/database");
            HttpRequest r = new HttpRequest("POST", url, null, null);

            // A fixed literal, so every call asks for the same database name.
            r.body = "{name:'d9Masters'}";
            r.headers.Add("Content-Type", "application/json");
            return r;
        }
        /// <summary>
        /// 还原实例
        /// </summary>
        /// <returns></returns>
        public static HttpRequest RestoreExistInstance(string DbName)
        {
            //uri:Post https://{Endpoint}/v3/{project_id}/instances/recovery
            Uri url = new Uri("https://" + HUAWEIRDSOperation.url + "/v3/" + projectid + "/instances/recovery");
            HttpRequest r = new HttpRequest("POST", url, null, null);
            // Serializes to {source:{instance_id, type:"backup", backup_id,
            // database_name:{D9_DataIni: DbName}}, target:{instance_id}}; source and target name
            // the same instance, and the backup id comes from ServerInfo.
            IHashObject hashObject = new HashObject();
            IHashObject source = new HashObject();
            source["instance_id"] = instancesid;
            source["type"] = "backup";
            source["backup_id"] = ServerInfo.BackUpID;
            IHashObject database_name = new HashObject();
            database_name["D9_DataIni"] = DbName;
            source["database_name"] = database_name; 
            hashObject["source"] = source;
            IHashObject target = new HashObject();
            target["instance_id"] = instancesid;
            hashObject["target"] = target;
            JavaScriptSerializer jsSerializer = new JavaScriptSerializer();
            string body = jsSerializer.Serialize(hashObject);

            r.body = body;
            r.headers.Add("Content-Type", "application/json");
            return r;
        }
        /// <summary>
        /// 创建手动备份
        /// </summary>
        /// <returns></returns>
        public static HttpRequest CreateManualBackup()
        {
            //uri https://{Endpoint}/v3/{project_id}/backups Post

            Uri url = new Uri("https://" + HUAWEIRDSOperation.url + "/v3/" + projectid + "/backups");
            HttpRequest r = new HttpRequest("POST", url, null, null);
            IHashObject hashObject = new HashObject();
            hashObject["instance_id"] = instancesid;
            // The timestamp makes name and description differ between calls, and the one entry in
            // databases limits the backup to D9_DataIni.
            hashObject["name"] = "d9_DataInibackup" + DateTime.Now.ToString("yyyyMMddhhmmsss");//备份名称，【不能重复】
            hashObject["description"] = "d9_DataIni备份" + DateTime.Now.ToString("yyyyMMddhhmmsss");//【不能重复】
            IHashObjectList databases = new HashObjectList();

            HashObject database = new HashObject();
            database["name"] = "D9_DataIni";
            databases.Add(database);
            hashObject["databases"] = databases;
            JavaScriptSerializer jsSerializer = new JavaScriptSerializer();

            string body = jsSerializer.Serialize(hashObject);
            r.body = body;
            r.headers.Add("Content-Type", "application/json");
            return r;
        }
         /// <summary>
        /// 查询备份信息
        /// </summary>
        /// <returns></returns>
        public static HttpRequest ListBackups()
        {
            Uri url = new Uri("https://" + HUAWEIRDSOperation.url + "/v3/" + projectid + "/backups");
            HttpRequest req = new HttpRequest("GET", url, null, null);
            // Each query key maps to a list of values; a new list is made for instance_id so the
            // two keys do not share one list.
            List<string> queryValues = new List<string>();
            queryValues.Add(projectid);
            req.query.Add("project_id", queryValues);            
     
            queryValues = new List<string>();
            queryValues.Add(instancesid);
            req.query.Add("instance_id", queryValues);
            req.body = "";
            return req;
        }
        #endregion
    }

    #region RDS调用返回结果
    public class HUAWEIRDSAPIResult
    {

        public int StatusCode { get; set; }
        public string Data { get; set; } = "";

        /// <summary>
        /// Initialized so callers can read the error fields without a null check; after a
        /// successful call both stay "".
        /// </summary>
        public ErrInfo ErrInfo { get; set; } = new ErrInfo();
    }

    public class ErrInfo
    {
        /// <summary>
        /// 华为编码
        /// </summary>
        public string ErrorCode { get; set; } = "";
        /// <summary>
        /// 华为接口错误提示
        /// </summary>
        public string ErrorMsg { get; set; } = "";
    }
    #endregion


    /*
        Http请求结构体
        */
    public class HttpRequest
    {
        public string method;
        public string host;
        public string uri = "/";
        public Dictionary<string, List<string>> query = new Dictionary<string, List<string>>();// 解析后的值
        public WebHeaderCollection headers = new WebHeaderCollection();
        public string body = "";
        public string canonicalRequest;
        public string stringToSign;

        public HttpRequest(string method = "GET", Uri url = null, WebHeaderCollection headers = null, string body = null)
        {
            if (method != null)
            {
                this.method = method;
            }
            if (url != null)
            {
                host = url.Scheme + "://" + url.Host + ":" + url.Port;
                uri = url.GetComponents(UriComponents.Path | UriComponents.KeepDelimiter, UriFormat.Unescaped);
                query = new Dictionary<string, List<string>>();
                if (url.Query.Length > 1)
                {
                    string[] queryStrings = url.Query.Substring(1).Split('&');
                    foreach (string querystring in queryStrings)
                    {
                        // Splits at the first '=' only, so a value that contains '=' stays whole.
                        string[] kv = querystring.Split(new char[] { '=' }, 2);
                        string key = Uri.UnescapeDataString(kv[0]);
                        string val = "";
                        if (kv.Length > 1)
                        {
                            val = Uri.UnescapeDataString(kv[1]);
                        }

                        if (query.ContainsKey(key))
                        {
                            query[key].Add(val);
                        }
                        else
                        {
                            query[key] = new List<string> { val };
                        }
                    }
                }
            }
            if (headers != null)
            {
                this.headers = headers;
            }
            if (body != null)
            {
                this.body = body;
            }
        }
    }
}
