/*
 * Lists the live customers on one server, with their account-set and database names, from the
 * master Customer table.
 */
using D9.Model.Api;
using Galbenia.Web.Script;

namespace D9.DAL.Api
{
    /// <summary>
    /// 获取服务器上的账套与数据库列表
    /// </summary>
    public class GetZTDBListDAL : DALParent
    {
        /// <summary>
        /// 服务器（model.ServerID）上未删除的客户账套及其数据库
        /// </summary>
        /// <returns>账套列表；没有账套时返回null</returns>
        public IHashObjectList GetDbZtList(CustomerRegisterModel model)
        {
            string sql = "select CustomerID,CompanyName,ZTName,DBName from Customer where ServerID=@ServerID and IsDelete=0";
            this.Db.AddParameter("@ServerID", model.ServerID);
            IHashObjectList list = this.Db.Select(sql);
            // An empty result comes back as null, the same as a failed select.
            return list == null || list.Count == 0 ? null : list;
        }
    }
}
