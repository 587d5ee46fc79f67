/*
 * Lists account-set databases for the request's serverid through GetZTDBListBLL.GetZTList on the
 * D9Master connection, passing v along in the model. A null result gives code -1 with a logged
 * message. Otherwise the list is serialised into msg, with code 0.
 */
using Galbenia.Web.Script;
using D9.ApiUtils.Model;
using D9.ApiUtils.Utils;
using D9.BLL.Api;
using D9.Model.Api;
using System.Web.Script.Serialization;

namespace D9.Api.ApiHandle
{
    public class GetZTDBListHandle:AbstractApiHandle
    {
        public GetZTDBListHandle(ApiUtils.ApiNameValueCollection apiParams) : base(apiParams)
        {

        }

        protected override ApiResponse DoExecute()
        {
            GetZTDBListBLL getZTDBListBLL = new GetZTDBListBLL(Common.LoadDataAccess.GetConnection("D9Master"));

            CustomerRegisterModel customerRegisterModel = new CustomerRegisterModel();
            customerRegisterModel.APIVersion = this.apiParams["v"];
            customerRegisterModel.ServerID = this.apiParams["serverid"];

            ApiResponse resp = new ErrorResponse();

            IHashObjectList list = getZTDBListBLL.GetZTList(customerRegisterModel);
            // Only null counts as not found. An empty list is serialised and returned as success
            // with code 0.
            if (list == null)
            {
                resp.code = -1;
                resp.msg = "不存在账套信息！";
                ApiLogs.Error(resp.msg);
                return resp;
            }
            else
            {
                JavaScriptSerializer js = new JavaScriptSerializer();
                // As with the connection-info handler, the result is nested as a JSON string
                // inside msg.
                string str = js.Serialize(list);

                resp.code = 0;
                resp.msg = str;
                return resp;
            }
        }
    }
}
