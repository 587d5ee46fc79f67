/*
 * Stops an account set. appkey, companyname and v go into a CustomerRegisterModel, which
 * CustomerStopBLL.Stop processes on the D9Master connection. The resulting IResultData gives code
 * 0 with an empty message, or code -1 with its CustomData text, which is also logged. Exceptions
 * are rewrapped as ApiException with code -1 and the original message.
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
    /// 账套停止操作类
    /// </summary>
    public class CustomerStopHandlecs:AbstractApiHandle
    {
        private string companyname = string.Empty;
        private string password = string.Empty;
        private string contractor = string.Empty;
        private string phone = string.Empty;
        private string mobile = string.Empty;
        private string email = string.Empty;
        private DateTime registerDate = DateTime.Now;

        public CustomerStopHandlecs(ApiNameValueCollection apiParams) : base(apiParams)
        {
            
        }

        protected override ApiResponse DoExecute()
        {
            try
            {
                CustomerRegisterModel customerRegisterModel = new CustomerRegisterModel();
                // Like delete, this identifies the account set by the request's appkey.
                customerRegisterModel.CustomerKey = this.apiParams["appkey"];
                customerRegisterModel.CompanyName = this.apiParams["companyname"];
                customerRegisterModel.APIVersion = this.apiParams["v"];
                CustomerStopBLL customer = new CustomerStopBLL(LoadDataAccess.GetConnection("D9Master"));

                IResultData resultData = ObjectFactory.GetInstance<IResultData>();
                customer.Stop(customerRegisterModel, ref resultData);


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
                // Execute serialises this with code -1 and the caught exception's message.
                throw new ApiException(-1, string.Format("更新失败！原因： {0} {1}", ex.Message, ""));
            }
        }
    }
}
