/*
 * Maintains data sources (数据源) for the master console: listing, saving, deleting and adding
 * D9DBInfo_Model records. Each method opens its own CreateDB connection and returns the result of
 * one static DbManageDAL call, so the operations never share a connection.
 */
using System.Collections.Generic;
using D9.Interface.Model;
using D9.DAL.Master;
using D9.Model.Api;

namespace D9.BLL.Master
{
    public class DbManageBLL : BaseBLLParent
    {
        private DbManageDAL dbmanageDAL;

        public DbManageBLL()
        {
            this.dbmanageDAL = new DbManageDAL();
        }

        /// <summary>
        /// 获取数据源列表
        /// </summary>
        /// <param name="serverKey"></param>
        /// <returns></returns>
        public List<D9DBInfo_Model> GetDbInfo(string serverKey)
        {
            // serverKey is handed to the DAL unchanged, and the DAL's list is returned as it
            // stands.
            using (var db = CreateDB())
            {
                List<D9DBInfo_Model> list = new List<D9DBInfo_Model>();
                return DbManageDAL.GetDbInfo(db, serverKey);
            }
        }

        /// <summary>
        /// 保存数据源
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public IResultData SaveDbInfo(D9DBInfo_Model model)
        {
            // Save, Delete and Add differ only in the DAL method they call. The model is passed as
            // received, with no validation at this layer.
            using (var db = CreateDB())
            {
                IResultData resultdata = new ResultData();
                return DbManageDAL.SaveDbInfo(db, model);
            }
        }

        /// <summary>
        /// 删除数据源
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public IResultData DeleteDbInfo(D9DBInfo_Model model)
        {
            using (var db = CreateDB())
            {
                IResultData resultdata = new ResultData();
                return DbManageDAL.DeleteDbInfo(db, model);
            }
        }

        /// <summary>
        /// 添加数据源
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public IResultData AddDbInfo(D9DBInfo_Model model)
        {
            using (var db = CreateDB())
            {
                IResultData resultdata = new ResultData();
                return DbManageDAL.AddDbInfo(db, model);
            }
        }
    }
}
