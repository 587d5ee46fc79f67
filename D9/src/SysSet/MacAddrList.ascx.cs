/*
 * Backs a login-restricted page that lists entries of SS_MacAddr_Jur and switches a login-limit
 * setting stored in row 101 of SS_OtherCfg. Initialize reads the setting and builds a paged grid
 * source whose callback, Query, runs the UP_SS_MacAddrList procedure. Delete and UpdateCfg are web
 * methods that together keep one rule: while the setting is 1, the table must hold at least one
 * row. So the last row cannot be deleted, and the setting cannot be switched on over an empty
 * table.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web.Security;
using System.Drawing.Imaging;
using System.Net.Sockets;

using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Galbenia.Task;

using StructureMap;

using D9.Common;
using D9.Interface.Model;
using D9.Model;
using D9.BLL;
namespace D9.SysSet
{
    [NeedLogin]
    public class MacAddrList : Page
    {
        /// <summary>
        /// Key of the SS_OtherCfg row that holds the setting, shared by the read in QueryOtherCfg,
        /// the check in Delete and the write in UpdateCfg.
        /// </summary>
        private const int cfgID = 101;

        public override void Initialize()
        {
            base.Initialize();

            Context["LoginLimit"] = QueryOtherCfg();

            Context["gridDataSource"] = QueryData();
            Context["OperatorID"] = SessionManager.UserID;
        }

        // 查询其他配置
        private bool QueryOtherCfg()
        {
            bool isEnable = false;
            using (Task task = new Task(SessionManager.ConnectionString))
            {
                task.AddParameter("@ID", cfgID);
                DataRow dr = task.ExecuteFirstRowSQL(otherCfgSql);
                if (dr != null)
                {
                    // Only a CfgValue of 1 counts as enabled; a missing row leaves the result
                    // false, and 0 or any other number also reads as disabled.
                    isEnable = Convert.ToInt32(dr["CfgValue"]) == 1;
                }
            }
            return isEnable;
        }

        // 构建并返回grid控件数据源
        private SpPagerDataSource QueryData()
        {
            // The source is given Query as its callback together with the page parameters, so
            // paging and searching go through that method rather than through SQL here.
            return new TypeSpPagerSource(pageParams, Query);
        }

        // 查询数据方法
        public IResultData Query<T>(T queryFilter)
        {
            IResultData resultData = ObjectFactory.GetInstance<IResultData>();

            // The filter must be an IHashObject; any other type fails this cast with
            // InvalidCastException.
            IHashObject paraTable = (IHashObject)queryFilter;

            using (Task task = new Task(SessionManager.ConnectionString))
            {
                // Each read supplies a default: page 1, 15 rows per page and an empty search
                // string.
                task.AddParameter("@PageNo", paraTable.GetValue<int>("PageNo", 1));
                task.AddParameter("@PageSize", paraTable.GetValue<int>("PageSize", 15));
                task.AddParameter("@SearchStr", paraTable.GetValue<string>("SearchStr", string.Empty));

                resultData.Data = task.ExecuteProcedure("UP_SS_MacAddrList");
                // Success is set only after the procedure returns; an exception from it leaves the
                // method without returning a result.
                resultData.IsSuccess = true;

            }
            return resultData;
        }

        // 删除数据
        [WebMethod]
        public IResultData Delete(int id)
        {
            IResultData resultData = ObjectFactory.GetInstance<IResultData>();
            resultData.IsSuccess = false;
            using (Task task = new Task(SessionManager.ConnectionString))
            {
                // 删除数据时，必须保证未启用【登录限制】或数据源表存在多条数据
                task.AddParameter("@ID", id);
                // The {0} in countSql becomes the WHERE clause, so this counts rows other than the
                // one being deleted. Example: with rows 5 and 8, deleting 5 counts 1 and skips the
                // check; with only row 5 it counts 0 and the setting is consulted.
                if (task.ExecuteIntSQL(string.Format(countSql, " WHERE ID <> @ID ")) == 0)  // 查询没删除的数据有没有
                {
                    // 没删除就查看 是否 启用 ：启用了就不删，没启用就删
                    bool isEnable = false;
                    // @ID is supplied with cfgID here so otherCfgSql reads the setting row rather
                    // than a list entry.
                    task.AddParameter("@ID", cfgID);
                    DataRow dr = task.ExecuteFirstRowSQL(otherCfgSql);
                    if (dr != null)
                    {
                        isEnable = Convert.ToInt32(dr["CfgValue"]) == 1;
                    }
                    
                    if (isEnable)
                    {//再判断是否 启用 登录限制
                        resultData.CustomData = "删除失败！\n已启用【登录限制】，至少存在一条数据！";
                        return resultData;
                    }
                }

                // @ID is supplied again with the entry id so the delete targets the requested row.
                task.AddParameter("@ID", id);
                task.ExecuteNonQuerySQL(deleteSql);
                resultData.IsSuccess = true;
            }
            return resultData;
        }

        [WebMethod]
        public IResultData UpdateCfg(bool isEnable)
        {
            IResultData resultData = ObjectFactory.GetInstance<IResultData>();
            resultData.IsSuccess = false;
            using (Task task = new Task(SessionManager.ConnectionString))
            {
                // 改变启用状态时，必须保证存在数据 且 要启用时
                if (task.ExecuteIntSQL(string.Format(countSql, string.Empty)) == 0 && isEnable == true)
                {
                    resultData.CustomData = "未设置数据，不能启用【登录限制】！";
                    return resultData;
                }

                task.AddParameter("@ID", cfgID);
                // The flag is stored as 1 or 0, matching the == 1 test used when it is read back.
                task.AddParameter("@CfgValue", isEnable ? 1 : 0);
                task.ExecuteNonQuerySQL(updateCfgSql);
                resultData.IsSuccess = true;
            }
            return resultData;
        }

        private string otherCfgSql = "SElECT [ID],[CfgName],[CfgValue],[Remark] FROM [dbo].[SS_OtherCfg] WHERE [ID] = @ID";
        private string deleteSql = "DELETE FROM [dbo].[SS_MacAddr_Jur] WHERE [ID] = @ID";
        private string updateCfgSql = "UPDATE [dbo].[SS_OtherCfg] SET [CfgValue] = @CfgValue WHERE [ID] = @ID";
        private string countSql = "SELECT COUNT(1) FROM [dbo].[SS_MacAddr_Jur] {0}";

    }
}
