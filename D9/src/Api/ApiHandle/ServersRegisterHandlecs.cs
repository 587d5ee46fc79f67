/*
 * Registers a client server. It decodes the base64 encrykey, then fills a ServerRegisterModel from
 * the request parameters plus the executing assembly's version. Before any database write, it
 * checks that the caller's "ip" parameter matches an IPv4 address of this host; on a mismatch it
 * returns -1 and nothing is stored. On a match, ServerRegisterBLL.Add writes the registration, and
 * success returns JSON with version, matched IP and server UUID. Failures are logged, and
 * exceptions become an ApiException with code -1.
 */
using D9.ApiUtils;
using D9.ApiUtils.Model;
using D9.ApiUtils.Utils;
using D9.BLL.Api;
using D9.Common;
using D9.Model.Api;
using System;
using System.Text;
using System.Web;
using System.Reflection;
using StructureMap;
using D9.Interface.Model;
using System.Net.Sockets;
using System.Net;
namespace D9.Api.ApiHandle
{
    /// <summary>
    /// 客户端增加新的注册
    /// </summary>
    public class ServersRegisterHandlecs : AbstractApiHandle
    {

        private string companyname = string.Empty;

        private string password = string.Empty;
        private string contractor = string.Empty;
        private string phone = string.Empty;
        private string mobile = string.Empty;
        private string email = string.Empty;
        private DateTime registerDate = DateTime.Now;

        public ServersRegisterHandlecs(ApiNameValueCollection apiParams)
            : base(apiParams)
        {

        }

        protected override ApiResponse DoExecute()
        {
            try
            {
                #region 
                ApiLogs.Debug("DoExecute");

                Version v = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
                string Version = string.Format("V{0}", v);



                // A missing or malformed encrykey makes FromBase64String throw, and the catch
                // below turns that into a registration failure.
                byte[] encrykey = Convert.FromBase64String(apiParams["encrykey"]);
                ServerRegisterModel model = new ServerRegisterModel();
                model.AppID = apiParams["appid"];
                model.DoMainName = apiParams["domainname"];
                model.Lasttime = apiParams["timestamp"];
                model.ServerID = apiParams["serverid"];
                model.ServerKey = apiParams["appkey"];
                model.linsencekey = apiParams["linsencekey"];
                model.version = Version;
                // The decoded bytes are stored as UTF-8 text, not as raw bytes.
                model.encrykey = System.Text.Encoding.UTF8.GetString(encrykey);
                model.APIVersion = apiParams["v"];

                IPHostEntry IpEntry = Dns.GetHostEntry(Dns.GetHostName());

                string serverip = "";
                ApiResponse apiResponse = new ErrorResponse();

                int isfind = 0;

                // serverip keeps the last IPv4 address seen and is compared on every pass,
                // non-IPv4 entries included. For example, with entries [IPv6, IPv4 A, IPv4 B] and
                // ip = B, the loop reaches B at index 2, sets isfind and stops.
                for (int i = 0; i < IpEntry.AddressList.Length; i++)
                {
                    if (IpEntry.AddressList[i].AddressFamily == AddressFamily.InterNetwork)
                    {
                        serverip = IpEntry.AddressList[i].ToString();
                    }

                    // The comparison is exact and case-sensitive, and a missing "ip" parameter
                    // never matches.
                    if (serverip.Equals(apiParams["ip"]))
                    {
                        isfind = 1;
                        break;
                    }
                }

                // Without a matching address, the request is rejected here, before the BLL is
                // created.
                if(isfind==0)
                {
                    apiResponse.code = -1;
                    apiResponse.msg = string.Format("软件服务器验证失败");

                    ApiLogs.Error(apiResponse.msg);
                    return apiResponse;
                }

                string connString = LoadDataAccess.D9MasterConnectionString;

                ServerRegisterBLL BLL = new ServerRegisterBLL(connString);

                IResultData result = ObjectFactory.GetInstance<IResultData>();
                // Add reports its outcome through the ref result, not by throwing.
                BLL.Add(model, ref result);

                if (result.IsSuccess)
                {
                    apiResponse.code = 0;

                    // Unlike the migration handler, internalversion here is the "V"-prefixed
                    // assembly version, and serverip is the address that matched the request.
                    var WeiXinqrcodecs = new
                    {
                        internalversion = Version,
                        serverip = serverip,
                        uuid = GetUUID.GetServerUUID(connString)
                    };

                    System.Web.Script.Serialization.JavaScriptSerializer Jss = new System.Web.Script.Serialization.JavaScriptSerializer();
                    apiResponse.msg = Jss.Serialize(WeiXinqrcodecs);
                }
                else
                {
                    apiResponse.code = -1;
                    apiResponse.msg = result.CustomData.ToString();

                    ApiLogs.Error(apiResponse.msg);
                }

                return apiResponse;
                #endregion
            }
            catch (Exception ex)
            {
                throw new ApiException(-1, string.Format("注册失败！原因： {0} {1}", ex.Message, ""));
            }
        }
    }
}
