/*
 * Reads the database names stored for the Customer row whose CustomerID is -1 in D9Master, using
 * the Db helper inherited from DALParent.
 */
using System.Data;
using D9.Interface.Model;
using StructureMap;
using Galbenia.Web.Script;
using D9.Model.Api;
using Galbenia.Web;

namespace D9.DAL.Api
{
    /// <summary>
    /// 获取账套列表
    /// </summary>
    public class GetZTListDAL:DALParent
    {
        /// <summary>
        /// 查询所有数据库
        /// </summary>
        private string queryDBSql = "SELECT name FROM master.sys.databases WHERE name NOT IN ('master','tempdb','model','msdb','pubs','Northwind')";

        /// <summary>
        /// 查看账套信息表
        /// </summary>
        private string queryTableSql = "SELECT name FROM [{0}].sys.objects WHERE name='D9ZTInfo'";

        /// <summary>
        /// 查询账套列表
        /// </summary>
        private string queryZTSql = "SELECT ZTName FROM [{0}].dbo.D9ZTInfo WHERE Version=@Version and IsStop='false'";

        /// <summary>
        /// 查询账套数据库列表
        /// </summary>
        /// <returns>数据库列表，出错时返回null</returns>
        public DataTable GetDbList()
        {
            try
            {
                // The database is named in the query itself, so the lookup reads D9Master
                // whichever database the connection opens on.
                string sql = "select DbName from [D9Master].dbo.Customer where CustomerID=-1";
                DataTable dt = this.Db.ExecuteSQL(sql);

                return dt;
            }
            catch
            {
                // Every exception is swallowed here, so callers must treat null as failure and an
                // empty table as no matching row.
                return null;
            }
        }
    }
}
