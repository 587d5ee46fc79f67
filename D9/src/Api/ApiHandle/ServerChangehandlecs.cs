/*
 * Handles moving an account set onto this server. It reads the server id and customer key from the
 * request and passes them to ServerChangeBLL.Update against the master database. On success it
 * returns JSON holding the internal version, this host's IPv4 address and the server UUID. On
 * failure the BLL's CustomData text becomes the message and is logged. Any exception is rethrown
 * as an ApiException with code -1.
 */
using D9.ApiUtils;
using D9.ApiUtils.Model;
using D9.ApiUtils.Utils;
using D9.BLL.Api;
using D9.Common;
using D9.Model.Api;
using System;
using System.Web;
using StructureMap;
using D9.Interface.Model;
using System.Net.Sockets;
using System.Net;
namespace D9.Api.ApiHandle
{
    /// <summary>
    /// 账套迁移
    /// </summary>
    public class ServerChangeHandlecs : AbstractApiHandle
    {

        private string companyname = string.Empty;

        private string password = string.Empty;
        private string contractor = string.Empty;
        private string phone = string.Empty;
        private string mobile = string.Empty;
        private string email = string.Empty;
        private DateTime registerDate = DateTime.Now;

        public ServerChangeHandlecs(ApiNameValueCollection apiParams)
            : base(apiParams)
        {

        }

        protected override ApiResponse DoExecute()
        {
            try
            {
                #region 声明变量
                CustomerRegisterModel model = new CustomerRegisterModel();
                model.ServerID = apiParams["serverid"];
                model.CustomerKey = apiParams["customerkey"];
                model.APIVersion = apiParams["v"];

                // Takes the first IPv4 entry the local host name resolves to; IPv6 entries are
                // passed over.
                IPAddress ipv4 = Array.Find(System.Net.Dns.GetHostEntry(System.Net.Dns.GetHostName())
                   .AddressList, a => a.AddressFamily == AddressFamily.InterNetwork);
                // When the host has no IPv4 address, the JSON reports an empty serverip rather
                // than failing.
                string serverip = ipv4 == null ? string.Empty : ipv4.ToString();

                ApiResponse apiResponse = new ErrorResponse();
                string connString = LoadDataAccess.D9MasterConnectionString;

                ServerChangeBLL BLL = new ServerChangeBLL(connString);

                // The result object comes from the StructureMap container, and Update fills in its
                // success flag and CustomData through the ref parameter.
                IResultData result = ObjectFactory.GetInstance<IResultData>();
                BLL.Update(model, ref result);

                if (result.IsSuccess)
                {
                    apiResponse.code = 0;

                    var WeiXinqrcodecs = new
                    {
                        internalversion = D9Version.InternalVersion,
                        serverip = serverip,
                        uuid = GetUUID.GetServerUUID(connString)
                    };

                    System.Web.Script.Serialization.JavaScriptSerializer Jss = new System.Web.Script.Serialization.JavaScriptSerializer();
                    // JavaScriptSerializer uses the anonymous type's property names as the keys,
                    // giving an object with internalversion, serverip and uuid.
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
                // The second placeholder is always filled with an empty string, so the message is
                // the prefix followed by the exception's own message.
                throw new ApiException(-1, string.Format("迁移失败！原因： {0} {1}", ex.Message, ""));
            }
        }
    }
}
