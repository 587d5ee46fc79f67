/*
 * Synchronises an account set. It copies the full customer record from the request and asks
 * CustomerSyncBLL for the account's database name. Only when a name is found does it update the
 * master record and then rebind the database under the looked-up name. The response is set to code
 * 0 after the master update, then overwritten with -1 and the BLL's CustomData if either step
 * fails. Failures are logged.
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
    /// 账套同步操作类
    /// </summary>
    public class CustomerSyncHandle : AbstractApiHandle
    {
        public CustomerSyncHandle(ApiUtils.ApiNameValueCollection apiParams) : base(apiParams)
        {

        }

        protected override ApiResponse DoExecute()
        {
            CustomerSyncBLL customerUpdateBLL = new CustomerSyncBLL(LoadDataAccess.GetConnection("D9Master"));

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
            // A non-integer id throws before any BLL call. This handler has no catch of its own,
            // so Execute reports it as SystemException.
            customerRegisterModel.ID = int.Parse(this.apiParams["id"]);
            customerRegisterModel.AppID = this.apiParams["appid"];
            customerRegisterModel.DBName = this.apiParams["dbname"];
            customerRegisterModel.APIVersion = this.apiParams["v"];
            // The lookup uses the model exactly as filled from the request, before DBName is
            // replaced below.
            string dbname = customerUpdateBLL.getdbname(customerRegisterModel);

            IResultData resultData = ObjectFactory.GetInstance<IResultData>();
            IResultData master_data = ObjectFactory.GetInstance<IResultData>();
            // Only an empty string skips the update. In that case the fresh ErrorResponse is
            // returned without code or msg having been set here.
            if (dbname != "")
            {
                customerUpdateBLL.UpdateCustomer(customerRegisterModel, ref master_data);
                if (master_data.IsSuccess)
                {
                    resp.code = 0;
                    resp.msg = "";
                    // The rebind uses the name returned by getdbname, which overrides any dbname
                    // the caller sent.
                    customerRegisterModel.DBName = dbname;
                    customerUpdateBLL.bindDb(customerRegisterModel, ref resultData);
                    if (resultData.IsSuccess == false)
                    {
                        resp.code = -1;
                        resp.msg = resultData.CustomData.ToString();
                        ApiLogs.Error(resp.msg);
                        return resp;
                    }
                }
                else
                {
                    resp.code = -1;
                    resp.msg = master_data.CustomData.ToString();
                    ApiLogs.Error(resp.msg);

                }

               
            }
            return resp;


        }
    }
}
