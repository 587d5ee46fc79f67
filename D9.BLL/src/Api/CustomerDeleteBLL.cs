/*
 * Routes a CustomerRegisterModel to the DAL's DeleteDate call inside CreateDbHelper and returns
 * the DAL's IResultData through the ref argument.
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
    public class CustomerDeleteBLL : BLLParent<CustomerDeleteDAL, CustomerRegisterModel>
    {

        public CustomerDeleteBLL()
        {
        }

        public CustomerDeleteBLL(string connstring)
        {
            ConnectionString = connstring;
        }

        public void Delete(CustomerRegisterModel model,ref IResultData result)
        {
            IResultData dalresult = ObjectFactory.GetInstance<IResultData>();
            CreateDbHelper(db =>
            {
                dalresult = DAL.DeleteDate(model);
            });
            // The caller's result object is replaced rather than updated, so other references to
            // the old object see no change.
            result = dalresult;
        }
    }
}
