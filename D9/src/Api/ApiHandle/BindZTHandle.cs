/*
 * Binds an account set. It copies the customer fields from the request into a
 * CustomerRegisterModel, then runs two steps through BindZTBLL on the D9Master connection.
 * insertD9master must succeed before bindDb is attempted, and each step reports through its own
 * IResultData. The response is code 0 with an empty message when both steps succeed, or code -1
 * with the failing step's CustomData text.
 */
using D9.ApiUtils.Model;
using D9.ApiUtils.Utils;
using D9.BLL.Api;
using D9.Common;
using D9.Interface.Model;
using D9.Model.Api;
using StructureMap;

namespace D9.Api.ApiHandle
{
    /// <summary>
    /// 绑定账套操作类
    /// </summary>
    public class BindZTHandle : AbstractApiHandle
    {
        public BindZTHandle(ApiUtils.ApiNameValueCollection apiParams) : base(apiParams)
        {

        }

        protected override ApiResponse DoExecute()
        {
            BindZTBLL bindZT = new BindZTBLL(LoadDataAccess.GetConnection("D9Master"));

            ApiResponse resp = new ErrorResponse();

            CustomerRegisterModel customerRegisterModel = new CustomerRegisterModel();
            customerRegisterModel.Area = this.apiParams["area"];
            customerRegisterModel.Comment = this.apiParams["comment"];
            customerRegisterModel.CompanyName = this.apiParams["companyname"];
            customerRegisterModel.Contacts = this.apiParams["contacts"];
            customerRegisterModel.CreatDate = this.apiParams["creatdate"];
            customerRegisterModel.CustomerKey = this.apiParams["appkey"];
            customerRegisterModel.ExpiringDate = this.apiParams["expiringdate"];
            customerRegisterModel.ServerID = this.apiParams["serverid"];
            customerRegisterModel.TEL = this.apiParams["tel"];
            customerRegisterModel.UserNum = this.apiParams["usernum"];
            customerRegisterModel.ZTName = this.apiParams["ztname"];
            customerRegisterModel.Authorkey = this.apiParams["authorkey"];
            // id must parse as an integer. Otherwise the exception leaves DoExecute before any BLL
            // call, and Execute returns a SystemException response.
            customerRegisterModel.ID = int.Parse(this.apiParams["id"]);
            customerRegisterModel.AppID = this.apiParams["appid"];
            customerRegisterModel.DBName = this.apiParams["dbname"];
            customerRegisterModel.APIVersion = this.apiParams["v"];

            IResultData resultData = ObjectFactory.GetInstance<IResultData>();
            IResultData master_data = ObjectFactory.GetInstance<IResultData>();

            // Runs first. If it fails, bindDb below is never called.
            bindZT.insertD9master(customerRegisterModel, ref master_data);

            if (master_data.IsSuccess)
            {

                bindZT.bindDb(customerRegisterModel, ref resultData);
                // A bindDb failure returns the BLL's CustomData as the message without writing it
                // to ApiLogs, whereas a master-step failure is logged.
                if (resultData.IsSuccess == false)
                {
                    resp.code = -1;
                    resp.msg = resultData.CustomData.ToString();
                    return resp;
                }
                else
                {
                    resp.code = 0;
                    resp.msg = "";
                    return resp;
                }
            }
            else
            {
                resp.code = -1;
                resp.msg = master_data.CustomData.ToString();
                ApiLogs.Error(resp.msg);
                return resp;
            }
        }
    }
}
