/*
 * Passes a CustomerRegisterModel to CustomerStopDAL.StopCustomer within CreateDbHelper and
 * replaces the caller's ref result with the DAL's IResultData.
 */
using System.Web;
using StructureMap;
using Galbenia.Web.Script;
using D9.Model.BaseInfo;
using D9.DAL.BaseInfo;
using D9.Interface.Model;
using D9.DAL;
using D9.Common;
using D9.Model.Api;
using D9.DAL.Api;

namespace D9.BLL.Api
{
    /// <summary>
    /// 绑定用户业务逻辑
    /// </summary>
    [AutoCreateDAL]
    public class CustomerStopBLL : BLLParent<CustomerStopDAL, CustomerRegisterModel>
    {

        public CustomerStopBLL()
        {
        }

        public CustomerStopBLL(string connstring)
        {
            ConnectionString = connstring;
        }

        public void Stop(CustomerRegisterModel model,ref IResultData result)
        {
            // Resolved up front so that result is set to a container instance even if the callback
            // never assigns dalresult.
            IResultData dalresult = ObjectFactory.GetInstance<IResultData>();
            CreateDbHelper(db =>
            {
                dalresult = DAL.StopCustomer(model);
            });
            result = dalresult;
        }
    }
}
