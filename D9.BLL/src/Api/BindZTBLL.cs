/*
 * Two pass-through operations on a CustomerRegisterModel, insertD9master and bindDb, each call the
 * DAL method of the same name within CreateDbHelper and hand the DAL's IResultData back via ref.
 * Neither method reads any state left by the other, so they can be called independently.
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
    public class BindZTBLL : BLLParent<BindZTDAL, CustomerRegisterModel>
    {

        public BindZTBLL()
        {
        }

        public BindZTBLL(string connstring)
        {
            ConnectionString = connstring;
        }

        public void insertD9master(CustomerRegisterModel model, ref IResultData result)
        {
            // Fallback result resolved from StructureMap's ObjectFactory; the DAL's return value
            // replaces it once the callback runs.
            IResultData dalresult = ObjectFactory.GetInstance<IResultData>();
            CreateDbHelper(db =>
            {
                dalresult = DAL.insertD9master(model);
            });
            result = dalresult;
        }

        /// <summary>
        /// /绑定资质库信息
        /// </summary>
        /// <param name="model"></param>
        /// <param name="result"></param>
        public void bindDb(CustomerRegisterModel model, ref IResultData result)
        {
            IResultData dalresult = ObjectFactory.GetInstance<IResultData>();
            CreateDbHelper(db =>
            {
                dalresult = DAL.bindDb(model);
            });
            result = dalresult;
        }
    }
}
