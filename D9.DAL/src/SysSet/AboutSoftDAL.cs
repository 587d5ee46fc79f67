/*
 * Reads the registration, account and configuration records shown on the about-software page. The
 * first four methods run Dapper queries on a connection that the caller opens and keeps owning.
 * The last two take a connection string and create and dispose their own Task on each call, so
 * they need no open connection from the caller.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Dapper;
using Galbenia.Task;
using D9.Model;
using D9.Model.SysSet;
using D9.SQLMapper;

namespace D9.DAL.SysSet
{
    /// <summary>
    /// 关于软件：账套的注册信息（D9Master.D9AccountList）、账套信息（D9ZTInfo）、
    /// 其它配置（OT_OtherConfig、SS_OtherCfg）
    /// </summary>
    public class AboutSoftDAL : BaseDAL
    {
        /// <summary>
        /// 账套的注册信息；conn 为主库的连接。没有时为 null
        /// </summary>
        public D9AccountModel getregistresult(IDbConnection conn, string ztname, string dbname)
        {
            string sql = "SELECT * FROM D9AccountList WHERE FullName = @ztname AND DbName = @dbname";
            // Parameters bind by the anonymous object's property names. If several rows match,
            // only the first is returned, and FirstOrDefault gives null when none match.
            return conn.Query<D9AccountModel>(sql, new { ztname = ztname, dbname = dbname }).FirstOrDefault();
        }

        /// <summary>
        /// 账套信息是否存在（D9ZTInfo 有记录）
        /// </summary>
        public bool CheckAccountInfo(IDbConnection conn)
        {
            return conn.ExecuteScalar<int>("SELECT COUNT(1) FROM D9ZTInfo") > 0;
        }

        /// <summary>
        /// 账套信息
        /// </summary>
        public D9ZTInfoModel GetAccountInfo(IDbConnection conn)
        {
            return new D9ZTInfoMapper(conn).GetAccountInfo();
        }

        /// <summary>
        /// 其它配置（服务工程师等）
        /// </summary>
        public List<OtherConfigModel> getOtherConfig(IDbConnection conn)
        {
            string sql = "SELECT ConfigID, ConfigName, ConfigValue, Remark, ConfigBelong FROM OT_OtherConfig";
            return conn.Query<OtherConfigModel>(sql).ToList();
        }

        /// <summary>
        /// 软件打包时间（SS_OtherCfg 中 CfgName 为 PackDate 的值）；没有时为空串
        /// </summary>
        public string getPackDate(string connstring)
        {
            using (Task db = new Task(connstring))
            {
                db.AddParameter("@CfgName", "PackDate");
                DataRow row = db.ExecuteFirstRowSQL("SELECT CfgValue FROM SS_OtherCfg WHERE CfgName = @CfgName");
                // A NULL CfgValue also becomes an empty string, because Convert.ToString of DBNull
                // yields empty text.
                return row == null ? string.Empty : System.Convert.ToString(row[0]);
            }
        }

        /// <summary>
        /// SS_OtherCfg 的全部配置（CfgName、CfgValue、ID、Remark）：值在第二列，页面按位置读它（ItemArray[1]）
        /// </summary>
        public DataTable getOtherCfg(string connstring)
        {
            using (Task db = new Task(connstring))
            {
                // The returned DataTable lives in memory and stays usable after the Task is
                // disposed. CfgValue must stay the second column in this select list because of
                // the positional read.
                return db.ExecuteSQL("SELECT [CfgName], [CfgValue], [ID], [Remark] FROM [dbo].[SS_OtherCfg]");
            }
        }
    }
}
