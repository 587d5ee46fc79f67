/*
 * Wraps five CustomerRegisterDAL operations, each run inside its own CreateDbHelper callback, with
 * the DAL's IResultData copied to the caller's ref parameter. Add, CreateRDSZT and
 * RDSInsertD9ZTInfo take both the customer model and a D9DBInfo_Model. CreateZT takes only the
 * customer model, and CreateRDSTable takes only the database model. Each method makes its own
 * CreateDbHelper call, so this class does not group a sequence of these calls together.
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
    public class CustomerRegisterBLL : BLLParent<CustomerRegisterDAL, CustomerRegisterModel>
    {

        public CustomerRegisterBLL()
        {

        }

        /// <summary>
        /// Stores connstring in the inherited ConnectionString property; the parameterless
        /// constructor leaves that property as the base class sets it.
        /// </summary>
        public CustomerRegisterBLL(string connstring)
        {
            ConnectionString = connstring;
        }

        /// <summary>
        /// 创建账套接口
        /// </summary>
        /// <param name="model"></param>
        /// <param name="result"></param>
        public void Add(CustomerRegisterModel model, D9DBInfo_Model dbmodel, ref IResultData result)
        {
            // Container-resolved default; normally the SaveData return value assigned in the
            // callback is what reaches the caller.
            IResultData dalresult = ObjectFactory.GetInstance<IResultData>();
            CreateDbHelper(db =>
            {
                dalresult = DAL.SaveData(model, dbmodel);
            });
            result = dalresult;
        }

        public void CreateZT(CustomerRegisterModel model, ref IResultData result)
        {
            IResultData dalresult = ObjectFactory.GetInstance<IResultData>();
            CreateDbHelper(db =>
            {
                // Only the customer model is passed here; unlike CreateRDSZT, no D9DBInfo_Model is
                // involved.
                dalresult = DAL.CreateZTDAL(model);
            });
            result = dalresult;
        }


        /// <summary>
        /// 创建账套接口
        /// </summary>
        /// <param name="model"></param>
        /// <param name="result"></param>
        public void CreateRDSZT(CustomerRegisterModel model,D9DBInfo_Model dbmodel, ref IResultData result)
        {
            IResultData dalresult = ObjectFactory.GetInstance<IResultData>();
            CreateDbHelper(db =>
            {
                // Both models go to the DAL unchanged, with no checks at this level, so a null
                // dbmodel reaches CreateRDSZTDAL as null.
                dalresult = DAL.CreateRDSZTDAL(model, dbmodel);
            });
            result = dalresult;
        }

        /// <summary>
        /// 创建账套接口
        /// </summary>
        /// <param name="model"></param>
        /// <param name="result"></param>
        public void RDSInsertD9ZTInfo(CustomerRegisterModel model, D9DBInfo_Model dbmodel, ref IResultData result)
        {
            IResultData dalresult = ObjectFactory.GetInstance<IResultData>();
            CreateDbHelper(db =>
            {
                dalresult = DAL.RDSInsertD9ZTInfo(model, dbmodel);
            });
            result = dalresult;
        }

        /// <summary>
        /// 创建账套接口
        /// </summary>
        /// <param name="dbmodel"></param>
        /// <param name="result"></param>
        public void CreateRDSTable(D9DBInfo_Model dbmodel, ref IResultData result)
        {
            IResultData dalresult = ObjectFactory.GetInstance<IResultData>();
            CreateDbHelper(db =>
            {
                // Takes only the database model; no customer model is part of this call.
                dalresult = DAL.CreateRDSTable(dbmodel);
            });
            result = dalresult;
        }

    }
}
