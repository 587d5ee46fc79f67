/*
 * Reads every database-server record registered for an app from D9DbInfo, returning the rows as a
 * hash list.
 */
using Galbenia.Web.Script;

namespace D9.DAL.Api
{
    /// <summary>
    /// 获取d9数据库连接信息
    /// </summary>
    public class GetD9DBInfoDAL : DALParent
    {
        /// <summary>
        /// 应用（appid）登记的数据库服务器；用户名和密码为库中所存的加密值
        /// </summary>
        /// <returns>连接信息列表；没有时返回null</returns>
        public IHashObjectList GetD9DbInfo(string appid)
        {
            string sql = "select ID,ConfigName,ServerNode,AccessKey,DbPath,DbType,LinkPath,Point,UserName,PassWord,AccessKeySecret,BakPath from D9DbInfo where appid=@appid";
            this.Db.AddParameter("@appid", appid);
            IHashObjectList list = this.Db.Select(sql);
            // An empty result and a null result both come back as null. Callers test only for
            // null.
            return list == null || list.Count == 0 ? null : list;
        }
    }
}
