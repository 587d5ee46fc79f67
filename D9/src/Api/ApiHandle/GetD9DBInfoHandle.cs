/*
 * Looks up D9 database connection information for the request's appid through GetD9DBInfoBLL on
 * the master connection string. A null result gives code -1 with a logged message. Otherwise the
 * list is serialised with JavaScriptSerializer into msg, with code 0.
 */
using D9.ApiUtils.Model;
using D9.ApiUtils.Utils;
using D9.BLL.Api;
using D9.Common;
using D9.Interface.Model;
using D9.Model.Api;
using StructureMap;
using Galbenia.Web.Script;
using System.Web.Script.Serialization;

namespace D9.Api.ApiHandle
{
   public class GetD9DBInfoHandle : AbstractApiHandle
    {
        public GetD9DBInfoHandle(ApiUtils.ApiNameValueCollection apiParams) : base(apiParams)
        {

        }

        protected override ApiResponse DoExecute()
        {
            GetD9DBInfoBLL getD9DBInfoBLL = new GetD9DBInfoBLL(LoadDataAccess.D9MasterConnectionString);

            D9DBInfo_Model d9DBInfoModel = new D9DBInfo_Model();
            ApiResponse resp = new ErrorResponse();
            string appid = this.apiParams["appid"];
            string apiversion= this.apiParams["v"];

            IHashObjectList list =getD9DBInfoBLL.GetD9DbInfo(appid);
            if (list == null)
            {
                resp.code = -1;
                resp.msg = "不存在连接信息！";
                ApiLogs.Error(resp.msg);
                return resp;

            }
            else
            {
                string str = "";
                JavaScriptSerializer js = new JavaScriptSerializer();
                // The list becomes a JSON string inside msg. The outer JSON produced by Execute
                // carries it as an escaped string, which clients have to parse a second time.
                str = js.Serialize(list);

                resp.code = 0;
                resp.msg = str;
                return resp;
            }
        }
    }
}
