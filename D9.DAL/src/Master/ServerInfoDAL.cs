/*
 * Saves rows of dbo.ServerInfo from a page's hash of values, and lists the cloud database areas
 * through a stored procedure. doSaveServerInfo walks Fields and builds three strings from each
 * field that data holds: a column list, a value list and a SET list. It then runs an UPDATE when
 * data's ID is above 0, and otherwise an INSERT. Every parameter goes onto the caller's Task
 * before the one statement runs.
 */
using System.Data;
using Galbenia.Task;
using Galbenia.Web.Script;
using D9.Interface.Model;

namespace D9.DAL.Master
{
    /// <summary>
    /// 平台管理：服务器信息（D9Master 的 ServerInfo）
    /// </summary>
    public class ServerInfoDAL
    {
        /// <summary>
        /// ServerInfo 中可由服务器编辑页保存的列（服务器列表所取的列，ID 除外）
        /// </summary>
        static readonly string[] Fields =
        {
            "ServerName", "ServerPath", "SqlServerName", "SqlUserName", "SqlPassword", "ServerD9Path", "Remark",
            "IsMasterServer", "UUID", "SoftwareVersion", "DatabaseType", "ProjectID", "InstanceID", "AccessKeyId",
            "SecretAccessKey", "RDSAreaID"
        };

        /// <summary>
        /// 保存服务器信息：ID 大于0时修改该行，否则新增一行；页面未传的列不改（新增时为空）
        /// </summary>
        public IResultData doSaveServerInfo(Task db, IHashObject data)
        {
            IResultData result = new ResultData();
            int id = data.GetValue<int>("ID", 0);
            string columns = "";
            string values = "";
            string sets = "";
            foreach (string field in Fields)
            {
                // Only keys that data holds are written, so an update leaves the other columns as
                // they are. A key that is present with a null value is stored as an empty string.
                if (!data.ContainsKey(field))
                {
                    continue;
                }
                db.AddParameter("@" + field, data[field] ?? "");
                columns += (columns.Length > 0 ? "," : "") + field;
                values += (values.Length > 0 ? "," : "") + "@" + field;
                sets += (sets.Length > 0 ? "," : "") + field + "=@" + field;
            }
            // When no field in Fields is present, nothing has been sent to the database and -1 is
            // returned.
            if (columns.Length == 0)
            {
                result.ErrorCode = -1;
                result.Msg = "没有要保存的服务器信息";
                return result;
            }
            int rows;
            // For example, data {ID:5, ServerName:"a", Remark:"b"} gives "UPDATE dbo.ServerInfo
            // SET ServerName=@ServerName,Remark=@Remark WHERE ID=@ID".
            if (id > 0)
            {
                db.AddParameter("@ID", id);
                rows = db.ExecuteNonQuerySQL("UPDATE dbo.ServerInfo SET " + sets + " WHERE ID=@ID");
            }
            else
            {
                rows = db.ExecuteNonQuerySQL("INSERT INTO dbo.ServerInfo (" + columns + ") VALUES (" + values + ")");
            }
            // An update whose ID matches no row affects 0 rows and is reported as a missing
            // server. An insert that affects 0 rows gets the same message.
            result.ErrorCode = rows > 0 ? 0 : -1;
            result.Msg = rows > 0 ? "保存成功！" : "保存失败，服务器不存在！";
            return result;
        }

        /// <summary>
        /// 云数据库（RDS）的区域列表，供服务器编辑页选择 RDSAreaID（存储过程 OP_QueryRDSAreaInfo）
        /// </summary>
        public DataTable GetRDSAreaInfo(Task db)
        {
            return db.ExecuteProcedure("OP_QueryRDSAreaInfo");
        }
    }
}
