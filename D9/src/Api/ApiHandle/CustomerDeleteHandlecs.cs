/*
 * Deletes an account set. It builds a CustomerRegisterModel from appkey, companyname and v and
 * passes it to CustomerDeleteBLL.Delete on the D9Master connection. The BLL's IResultData decides
 * the response: code 0 with an empty message on success, or code -1 with its CustomData text, also
 * logged, on failure.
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
    /// 删除账套操作类
    /// </summary>
    public class CustomerDeleteHandlecs:AbstractApiHandle
    {
        private string companyname=string.Empty;
        private string password = string.Empty;
        private string contractor = string.Empty;
        private string phone = string.Empty;
        private string mobile = string.Empty;
        private string email = string.Empty;
        private DateTime registerDate = DateTime.Now;

        public CustomerDeleteHandlecs(ApiNameValueCollection apiParams) : base(apiParams)
        {
            
        }

        protected override ApiResponse DoExecute()
        {
            try
            {
                CustomerRegisterModel customerRegisterModel = new CustomerRegisterModel();
                // Uses the request's appkey as CustomerKey, whereas the edit and update handlers
                // read a separate customerkey parameter.
                customerRegisterModel.CustomerKey = this.apiParams["appkey"];
                customerRegisterModel.CompanyName = this.apiParams["companyname"];
                customerRegisterModel.APIVersion = this.apiParams["v"];
                CustomerDeleteBLL customer = new CustomerDeleteBLL(LoadDataAccess.GetConnection("D9Master"));

                IResultData resultData = ObjectFactory.GetInstance<IResultData>();
                customer.Delete(customerRegisterModel,ref resultData);

               
                ApiResponse resp = new ErrorResponse();
                if (resultData.IsSuccess)
                {
                    resp.code = 0;
                    resp.msg="";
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
                // Any exception from building the model or from the BLL call is rewrapped as
                // ApiException with code -1 and the original message. Execute therefore returns
                // code -1 instead of SystemException.
                throw new ApiException(-1, string.Format("删除失败！原因： {0} {1}", ex.Message, ""));
            }
        }
    }
}
