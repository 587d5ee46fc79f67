/*
 * Answers an API call with the database names stored in the master database, joined into one
 * string in the response message. A GetZTListBLL built on the "D9Master" connection supplies a
 * DataTable. If the table is empty, the handler logs an error and returns code -1. Otherwise it
 * returns code 0.
 */
using D9.ApiUtils;
using D9.ApiUtils.Model;
using D9.ApiUtils.Utils;
using D9.BLL.Api;
using D9.Common;
using D9.Model.Api;
using System;
using System.Linq;
using System.Web;
using System.Data;
using StructureMap;
using D9.Interface.Model;
using System.Net.Sockets;



namespace D9.Api.ApiHandle
{
    /// <summary>
    /// 获取账套列表
    /// </summary>
    public class GetZTListhandle : AbstractApiHandle
    {
        public GetZTListhandle(ApiNameValueCollection apiParams)
            : base(apiParams)
        {

        }



        protected override ApiResponse DoExecute()
        {
            #region 声明变量
            GetZTListBLL BLL = new GetZTListBLL(LoadDataAccess.GetConnection("D9Master"));

            var model = new CustomerRegisterModel();
            model.APIVersion = apiParams["v"];

            ApiResponse apiResponse = new ErrorResponse();

            DataTable companylist = BLL.GetZTList();
            // A table with no rows means no account set was found, so the error is logged and
            // returned before any string is built.
            if (companylist.Rows.Count <= 0)
            {
                apiResponse.code = -1;
                apiResponse.msg = string.Format("不存在该版本的账套！");

                ApiLogs.Error(apiResponse.msg);
                return apiResponse;

            }

            string ztlist = "";

            for (int i = 0; i < companylist.Rows.Count; i++)
            {
                if (companylist.Rows[i]["DbName"] != null)
                {
                    // Every name is followed by a comma, so rows "A" and "B" give "A,B," with a
                    // trailing comma that callers must allow for.
                    ztlist = ztlist + companylist.Rows[i]["DbName"].ToString()+",";

                }
            }
            apiResponse.code = 0;
            apiResponse.msg = ztlist;
            return apiResponse;
            #endregion
        }
    }
}
