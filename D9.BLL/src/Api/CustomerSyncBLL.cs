/*
 * Provides three DAL pass-throughs for a CustomerRegisterModel, each run in its own CreateDbHelper
 * callback. bindDb and UpdateCustomer return the DAL's IResultData via ref. getdbname returns a
 * string directly.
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
    /// 绑定库存交互
    /// </summary>
    [AutoCreateDAL]
    public class CustomerSyncBLL : BLLParent<CustomerSyncDAL, CustomerRegisterModel>
    {

        public CustomerSyncBLL()
        {

        }

        public CustomerSyncBLL(string connstring)
        {
            ConnectionString = connstring;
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

        public string getdbname(CustomerRegisterModel model)
        {
            // Starts empty, so the caller gets an empty name when the callback does not assign
            // one.
            string dbname = "";
            CreateDbHelper(db =>
            {
                // The model's ID is turned into a string before the lookup, so ID 42 is passed as
                // "42"; a null model throws NullReferenceException here.
                dbname = DAL.getdbname(model.ID.ToString());
            });
            return dbname;
        }

        public void UpdateCustomer(CustomerRegisterModel model, ref IResultData result)
        {
            IResultData dalresult = ObjectFactory.GetInstance<IResultData>();
            CreateDbHelper(db =>
            {
                dalresult = DAL.UpdateCustomer(model);
            });
            result = dalresult;

        }

    }
}
