/*
 * Handles d9.servers.bindlinkpath. It reads a server id and five link paths from the request into
 * a LinkPath_Model and passes the model to BindLinkPathBLL on the D9Master connection. The BLL
 * reports its outcome through an IResultData taken from StructureMap. Success maps to code 0 with
 * an empty message; failure maps to code -1 with the result's Msg, which is also logged.
 */
using D9.ApiUtils;
using D9.ApiUtils.Model;
using D9.ApiUtils.Utils;
using D9.BLL.Api;
using D9.Common;
using D9.Interface.Model;
using D9.Model.Api;
using StructureMap;

namespace D9.Api.ApiHandle
{
    public class BindLinkPathHandle : AbstractApiHandle
    {

        public BindLinkPathHandle(ApiNameValueCollection apiParams) : base(apiParams)
        {
            
        }

        protected override ApiResponse DoExecute()
        {
            ApiResponse resp = new ErrorResponse();

            LinkPath_Model linkPathModel = new LinkPath_Model();
            // Exactly five slots, one for each parameter from linkpath1 to linkpath5.
            linkPathModel.linkpath = new string[5];
            // int.Parse throws on a non-numeric serverid. This handler has no catch of its own, so
            // Execute turns that into a SystemException response.
            linkPathModel.serverid = (int.Parse(this.apiParams["serverid"]));
            linkPathModel.linkpath[0] = this.apiParams["linkpath1"];
            linkPathModel.linkpath[1] = this.apiParams["linkpath2"];
            linkPathModel.linkpath[2] = this.apiParams["linkpath3"];
            linkPathModel.linkpath[3] = this.apiParams["linkpath4"];
            linkPathModel.linkpath[4] = this.apiParams["linkpath5"];


            BindLinkPathBLL bindlinkpath = new BindLinkPathBLL(LoadDataAccess.GetConnection("D9Master"));
            IResultData msgdata = ObjectFactory.GetInstance<IResultData>();
            bindlinkpath.BindLinkPath(linkPathModel, ref msgdata);

            if (msgdata.IsSuccess)
            {
                resp.code = 0;
                resp.msg = "";
            }
            else
            {
                resp.code = -1;
                resp.msg = msgdata.Msg.ToString();
                ApiLogs.Error(resp.msg);
            }
            return resp;
        }
    }
}
