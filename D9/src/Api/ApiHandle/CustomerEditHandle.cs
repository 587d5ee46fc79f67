/*
 * Edits an account set's descriptive fields (company name, area, comment, contacts, tel,
 * account-set name) through CustomerEditBLL.Edit. The BLL is constructed from
 * LoadDataAccess.D9MasterConnectionString rather than GetConnection. Success gives code 0 with an
 * empty message; failure gives code -1 with the result's CustomData, which is also logged.
 * Exceptions are rewrapped as ApiException with code -1.
 */
using D9.ApiUtils;
using D9.ApiUtils.Model;
using D9.ApiUtils.Utils;
using D9.BLL.Api;
using D9.Common;
using D9.Interface.Model;
using D9.Model.Api;
using StructureMap;
using System;

namespace D9.Api.ApiHandle
{
    public class CustomerEditHandle : AbstractApiHandle
    {
        private string companyname = string.Empty;
        private string password = string.Empty;
        private string contractor = string.Empty;
        private string phone = string.Empty;
        private string mobile = string.Empty;
        private string email = string.Empty;
        private DateTime registerDate = DateTime.Now;

        public CustomerEditHandle(ApiNameValueCollection apiParams) : base(apiParams)
        {
            
        }

        protected override ApiResponse DoExecute()
        {
            try
            {
                CustomerRegisterModel customerRegisterModel = new CustomerRegisterModel();
                customerRegisterModel.CompanyName= this.apiParams["companyname"];
                customerRegisterModel.Area = this.apiParams["area"];
                customerRegisterModel.Comment = this.apiParams["comment"];
                customerRegisterModel.Contacts = this.apiParams["contacts"];
                customerRegisterModel.TEL = this.apiParams["tel"];
                // Identifies the account set by the customerkey parameter, not by appkey.
                customerRegisterModel.CustomerKey = this.apiParams["customerkey"];
                customerRegisterModel.ZTName = this.apiParams["ztname"];
                customerRegisterModel.APIVersion = this.apiParams["v"];
                CustomerEditBLL customerEditBLL = new CustomerEditBLL(LoadDataAccess.D9MasterConnectionString);

                IResultData resultData = ObjectFactory.GetInstance<IResultData>();
                customerEditBLL.Edit(customerRegisterModel, ref resultData);


                ApiResponse resp = new ErrorResponse();
                if (resultData.IsSuccess)
                {
                    resp.code = 0;
                    resp.msg = "";
                }
                else
                {
                    resp.code = -1;
                    resp.msg = resultData.CustomData.ToString();
                    ApiLogs.Error(resp.msg);
                }
                return resp;
            }
            catch (Exception ex)
            {
                // Rewrapping keeps the original message under code -1. Execute passes that code
                // through unchanged.
                throw new ApiException(-1, string.Format("修改失败！原因： {0} {1}", ex.Message, ""));
            }
        }
    }
}
