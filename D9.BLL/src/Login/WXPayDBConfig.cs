/*
 * Reads the rows with ConfigBelong 4 from OT_OtherConfig in the user's account database and
 * returns them as a hash from config name to config value.
 */
using Galbenia.Task;
using Galbenia.Web.Script;
using D9.Common;
using D9.Model;
using System.Data;

namespace D9.BLL.Login
{
    public class WXPayDBConfig
    {
        public IHashObject QueryWXPaySetDataForCache(LoginUser user)
        {
            IHashObject rowHas = null;

             string sql = " select ConfigName,ConfigValue from OT_OtherConfig where ConfigBelong = 4 " ;
            string connection = LoadDataAccess.GetConnection(user.DBName);
            // With no database name, or with no matching rows, the result is null rather than an
            // empty hash.
            if (!string.IsNullOrWhiteSpace(user.DBName))
            {
                using (Task task = new Task(connection))
                {
                    DataTable dt = task.ExecuteSQL(sql);
                    foreach (DataRow row in dt.Rows)
                    {
                        if (rowHas == null)
                        {
                            rowHas = new HashObject();
                        }
                        // A name that appears in several rows keeps the value from the last row
                        // read.
                        rowHas[row["ConfigName"].ToString()] = row["ConfigValue"];
                    }
                }
            }
            return rowHas;
        }
    }
}
