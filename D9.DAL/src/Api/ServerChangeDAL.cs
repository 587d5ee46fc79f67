/*
 * Moves a customer to another server by writing a new ServerID onto its Customer row, matched by
 * CustomerKey, and reports the outcome in an IResultData resolved through StructureMap.
 */
using D9.Interface.Model;
using D9.Model.Api;
using StructureMap;
using Galbenia.Web.Script;

namespace D9.DAL.Api
{
    /// <summary>
    /// 服务器切换
    /// </summary>
    public class ServerChangeDAL : DALParent
    {
        /// <summary>
        /// 更新服务器标志
        /// </summary>
        /// <param name="model">基础对象</param>
        /// <returns>返回执行结果</returns>
        public IResultData UpdateData(CustomerRegisterModel model)
        {
            IResultData rd = ObjectFactory.GetInstance<IResultData>();

            try
            {
                string sql = "Update Customer set ServerID=@serverid where CustomerKey=@CustomerKey";
                this.Db.AddParameter("@serverid", model.ServerID);
                this.Db.AddParameter("@CustomerKey", model.CustomerKey);
                // The affected-row count is not read, so success only means the statement ran
                // without throwing.
                this.Db.ExecuteNonQuerySQL(sql);
                rd.IsSuccess = true;
            }
            catch
            {
                // Any failure gives IsSuccess false with a fixed message in CustomData rather than
                // the exception.
                rd.IsSuccess = false;
                rd.CustomData = "迁移失败";
            }

            return rd;
        }
    }
}
