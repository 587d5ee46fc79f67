/*
 * Sends a CustomerRegisterModel to CustomerUpdateDAL.UpdateData inside CreateDbHelper and returns
 * the DAL's IResultData through the ref parameter, discarding the object the caller passed in.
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
    public class CustomerUpdateBLL : BLLParent<CustomerUpdateDAL, CustomerRegisterModel>
    {

        public CustomerUpdateBLL()
        {
        }

        public CustomerUpdateBLL(string connstring)
        {
            ConnectionString = connstring;
        }

        public void Update(CustomerRegisterModel model,ref IResultData result)
        {
            // Fallback instance from the StructureMap container; UpdateData's return value
            // supersedes it once the callback runs.
            IResultData dalresult = ObjectFactory.GetInstance<IResultData>();
            CreateDbHelper(db =>
            {
                dalresult = DAL.UpdateData(model);
            });
            result = dalresult;
        }
    }
}
