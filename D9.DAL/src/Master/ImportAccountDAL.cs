/*
 * Registers an account-set database that already exists on a server in the master list
 * D9AccountList, and writes platform data back into that database. The lookups list user databases
 * and servers, test whether a database has a D9ZTInfo table, and read its OT_OtherConfig and
 * D9ZTInfo rows by naming the database in the SQL text through ZTInfoBinding.QuoteName.
 * ImportAccount refuses a database already listed or a name or code already in use, then reuses
 * CreateAccountDAL.InsertAccount. The write operations go through CreateAccountDAL's Guarded,
 * Succeed and Refuse, so they report results the same way account creation does. UpdateOtherConfig
 * and SynAccountInfo take a connection to the account-set database itself.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using D9.Interface.Model;
using D9.DAL.Api;
using D9.Model;
using D9.Model.Api;
using D9.Model.SysSet;
using Dapper;
using Galbenia.Web.Script;

namespace D9.DAL.Master
{
    /// <summary>
    /// 引入账套：把数据库服务器上已有的账套库登记到账套列表
    /// </summary>
    public class ImportAccountDAL : BaseDAL
    {
        /// <summary>
        /// Every member is static, so an instance holds no state.
        /// </summary>
        public ImportAccountDAL()
        { }

        /// <summary>
        /// 更新账套库的授权信息（存储过程 OP_UpdateOtherConfig，返回值0为成功）
        /// </summary>
        /// <param name="db">账套库连接</param>
        public static IResultData UpdateOtherConfig(IDbConnection db, SignModel smodel)
        {
            // A procedure that sets no return value counts as -1, so it fails.
            return CreateAccountDAL.Guarded(result =>
            {
                DynamicParameters param = new DynamicParameters();
                param.Add("ETime", smodel.ETime);
                param.Add("UNumber", smodel.UNumber);
                param.Add("RTime", smodel.RTime);
                param.Add("ZTSecret", smodel.ZTSecret);
                param.Add("SignData", smodel.SignData);
                int ret = CreateAccountDAL.ExecuteReturnValue(db, "OP_UpdateOtherConfig", param) ?? -1;
                return ret == 0 ? CreateAccountDAL.Succeed(result) : CreateAccountDAL.Refuse(result, "授权信息更新失败（" + ret + "）");
            });
        }

        /// <summary>
        /// 把平台的账套信息写进账套库（连接所指）的 D9ZTInfo
        /// </summary>
        /// <param name="db">账套库连接</param>
        public static IResultData SynAccountInfo(IDbConnection db, CustomerRegisterModel cmodel)
        {
            return CreateAccountDAL.Guarded(result =>
            {
                // The update has no WHERE clause, so every D9ZTInfo row receives these values, and
                // the row count covers them all.
                string sql = @"update D9ZTInfo set ztcode=@ztcode,ztname=@ztname,authorkey=@authorkey,usercount=@usercount,
                               exprtime=@exprtime,istryout=@istryout,frozen=@frozen,readonly=@readonly";
                // @readonly is a C# verbatim identifier, because readonly is a keyword; Dapper
                // sees the parameter name readonly.
                int rows = db.Execute(sql, new
                {
                    ztcode = cmodel.ZTCode,
                    ztname = cmodel.ZTName,
                    authorkey = cmodel.Authorkey,
                    usercount = cmodel.UserNum,
                    exprtime = cmodel.ExpiringDate,
                    istryout = cmodel.IsTryOut,
                    frozen = cmodel.Frozen,
                    @readonly = cmodel.ReadOnly
                });
                // 0 rows means the D9ZTInfo table is empty.
                return rows > 0 ? CreateAccountDAL.Succeed(result) : CreateAccountDAL.Refuse(result, "账套库没有账套信息");
            });
        }

        /// <summary>
        /// 数据库服务器上的用户数据库（系统库与示例库除外）
        /// </summary>
        public static DataTable GetDataBase(IDbConnection db)
        {
            // Leaves out the system databases and the named sample databases; every other database
            // on the server is listed.
            return LoadTable(db, "SELECT name FROM master.sys.databases WHERE name NOT IN ('master','tempdb','model','msdb','pubs','Northwind')");
        }

        /// <summary>
        /// 服务器列表（ServerInfo），供选择账套所在服务器；不取数据库登录信息
        /// </summary>
        public static DataTable GetServiceInfo(IDbConnection db)
        {
            // Rows are ordered by ID, so the choice list keeps a stable order.
            return LoadTable(db, "SELECT ID,ServerName,ServerPath,IsMasterServer FROM dbo.ServerInfo ORDER BY ID");
        }

        /// <summary>
        /// 查询结果装入DataTable
        /// </summary>
        private static DataTable LoadTable(IDbConnection db, string sql)
        {
            DataTable table = new DataTable();
            // The reader is disposed once Load has read it, before the table is returned.
            using (IDataReader reader = db.ExecuteReader(sql))
            {
                table.Load(reader);
            }
            return table;
        }

        /// <summary>
        /// 数据库是否为账套库（有账套信息表 D9ZTInfo）
        /// </summary>
        public static bool ExistsZTInfo(IDbConnection db, string dbname)
        {
            // A database name cannot be passed as an SQL parameter, so it goes into the text
            // inside brackets after ZTInfoBinding.QuoteName.
            string sql = string.Format("SELECT count(1) FROM [{0}].sys.objects WHERE name='D9ZTInfo'", ZTInfoBinding.QuoteName(dbname));
            // Any object named D9ZTInfo in that database counts as a match.
            return db.ExecuteScalar<int>(sql) > 0;
        }

        /// <summary>
        /// 账套库的其他设置（版本号为 ConfigID 200）
        /// </summary>
        public static IEnumerable<OtherConfigModel> CheckVersionNo(IDbConnection db, string dbname)
        {
            string sql = string.Format("select ConfigID,ConfigName,ConfigValue,ConfigBelong from [{0}].dbo.OT_OtherConfig", ZTInfoBinding.QuoteName(dbname));
            // ToList runs the query here, and Dapper fills each model from the columns of the same
            // name.
            return db.Query<OtherConfigModel>(sql).ToList();
        }

        /// <summary>
        /// 引入账套：账套名称、编号或数据库未登记时登记到账套列表（业务员为 masterID）
        /// </summary>
        public static IResultData ImportAccount(IDbConnection db, D9AccountModel model, int masterID)
        {
            return CreateAccountDAL.Guarded(result =>
            {
                // The DbName check runs before the name/code check, so an already imported
                // database gets its own message.
                if (db.ExecuteScalar<int>("select count(1) from D9AccountList where DbName=@DbName", new { DbName = model.DbName }) > 0)
                {
                    return CreateAccountDAL.Refuse(result, "数据库" + model.DbName + "已引入");
                }
                if (CreateAccountDAL.ExistAccount(db, model.FullName, model.UserCode))
                {
                    return CreateAccountDAL.Refuse(result, "账套名称或编号已存在");
                }
                // InsertAccount resolves DealerCode the same way it does for a new account set.
                return CreateAccountDAL.InsertAccount(db, model, masterID) > 0
                    ? CreateAccountDAL.Succeed(result)
                    : CreateAccountDAL.Refuse(result, "账套 " + model.FullName + " 引入失败！");
            });
        }

        /// <summary>
        /// 账套库的账套信息（D9ZTInfo 第一行）；没有时返回null
        /// </summary>
        public static IHashObject GetZtInfo(IDbConnection db, string dbname)
        {
            string sql = string.Format("SELECT TOP 1 ztcode,ztname,frozen,[version],isopen,readonly,ztnumber,authorkey,exprtime,usercount,createtime,istryout,isstop FROM [{0}].dbo.D9ZTInfo", ZTInfoBinding.QuoteName(dbname));
            // Dapper's dynamic rows can be cast to IDictionary<string, object>; FirstOrDefault
            // gives null when the table has no row.
            IDictionary<string, object> row = db.Query(sql).Cast<IDictionary<string, object>>().FirstOrDefault();
            if (row == null)
            {
                return null;
            }
            HashObject info = new HashObject();
            // Each column name from the SELECT becomes a key in the HashObject, with its value
            // copied over.
            foreach (KeyValuePair<string, object> field in row)
            {
                info[field.Key] = field.Value;
            }
            return info;
        }
    }
}
