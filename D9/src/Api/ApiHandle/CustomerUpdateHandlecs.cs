/*
 * Updates an account set. It copies the editable customer fields, including expiry date, user
 * count and authorkey, into a CustomerRegisterModel and hands it to CustomerUpdateBLL.Update on
 * the D9Master connection. The IResultData outcome becomes code 0 with an empty message, or code
 * -1 with its CustomData text, which is also logged. Any exception is rewrapped as ApiException
 * with code -1 and the original message.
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
    /// <summary>
    /// 账套更新操作类
    /// </summary>
    public class CustomerUpdateHandlecs:AbstractApiHandle
    {
        private string companyname=string.Empty;
        private string password = string.Empty;
        private string contractor = string.Empty;
        private string phone = string.Empty;
        private string mobile = string.Empty;
        private string email = string.Empty;
        private DateTime registerDate = DateTime.Now;

        public CustomerUpdateHandlecs(ApiNameValueCollection apiParams) : base(apiParams)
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
                customerRegisterModel.ExpiringDate = this.apiParams["expiringdate"];
                customerRegisterModel.TEL = this.apiParams["tel"];
                customerRegisterModel.UserNum = this.apiParams["usernum"];
                // Identifies the account set by the customerkey parameter, not by appkey.
                customerRegisterModel.CustomerKey = this.apiParams["customerkey"];
                customerRegisterModel.Authorkey = this.apiParams["authorkey"];
                customerRegisterModel.APIVersion = this.apiParams["v"];
                CustomerUpdateBLL customerUpdateBLL = new CustomerUpdateBLL(LoadDataAccess.GetConnection("D9Master"));

                IResultData resultData = ObjectFactory.GetInstance<IResultData>();
                customerUpdateBLL.Update(customerRegisterModel, ref resultData);
                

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
                // Execute returns this with code -1 instead of SystemException.
                throw new ApiException(-1, string.Format("更新失败！原因： {0} {1}", ex.Message, ""));
            }
        }
    }
}
