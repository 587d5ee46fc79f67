/*
 * Creates and edits account sets in the master list D9AccountList, and holds the helpers that the
 * import code reuses. Each public operation runs inside Guarded, which hands it a new ResultData
 * and turns any exception into a failed result, so callers read IsSuccess and Msg and do not need
 * to catch. CreateAccount refuses when the database, the name or the code already exists, then
 * runs OP_CreateAccountDB, and writes the list row through InsertAccount only when that procedure
 * returns 0. Succeed and Refuse set ErrorCode, IsSuccess and the message together.
 * ExecuteReturnValue reads a procedure's return code through a Dapper ReturnValue parameter.
 */
using System;
using System.Data;
using D9.Interface.Model;
using D9.Model;
using Dapper;

namespace D9.DAL.Master
{
    /// <summary>
    /// 新建、修改账套（主库账套列表 D9AccountList）
    /// </summary>
    public class CreateAccountDAL : BaseDAL
    {
        /// <summary>
        /// Every member is static, so an instance holds no state.
        /// </summary>
        public CreateAccountDAL()
        { }

        /// <summary>
        /// 数据库服务器上是否已有该名称的数据库
        /// </summary>
        public static bool DataExists(IDbConnection db, string dbname)
        {
            // master.sys.databases lists every database on the server, so this check covers
            // databases that are not in D9AccountList too.
            string sql = "select count(1) from master.sys.databases where name=@dbname";
            return db.ExecuteScalar<int>(sql, new { dbname = dbname }) > 0;
        }

        /// <summary>
        /// 账套列表中是否已有该账套名称或账套编号
        /// </summary>
        public static bool ExistAccount(IDbConnection db, string ztname, string ztcode)
        {
            // A match on either the name or the code counts, so a new account set needs both of
            // them unused.
            string sql = "select count(1) from D9AccountList where FullName=@ztname or UserCode=@ztcode";
            return db.ExecuteScalar<int>(sql, new { ztname = ztname, ztcode = ztcode }) > 0;
        }

        /// <summary>
        /// 取下一个流水号（存储过程 OP_GetSerialNumber，按流水号名称计数，返回第一行第一列）；没有返回时为0
        /// </summary>
        /// <param name="serialName">流水号名称</param>
        public static int GetSerialNumber(IDbConnection db, string serialName)
        {
            object value = db.ExecuteScalar("OP_GetSerialNumber", new { SerialName = serialName }, commandType: CommandType.StoredProcedure);
            // ExecuteScalar gives null when the procedure returns no row and DBNull when the value
            // is NULL; both become 0.
            return value == null || value == DBNull.Value ? 0 : Convert.ToInt32(value);
        }

        /// <summary>
        /// 新建账套：由备份建账套数据库（存储过程 OP_CreateAccountDB，返回值0为成功），再登记到账套列表
        /// </summary>
        /// <param name="cmodel">账套信息</param>
        /// <param name="DBPath">数据库文件目录</param>
        /// <param name="bakPath">备份文件目录</param>
        /// <param name="masterID">建账套的平台用户（业务员）</param>
        public static IResultData CreateAccount(IDbConnection db, D9AccountModel cmodel, string DBPath, string bakPath, int masterID)
        {
            // The existence checks run before the database is built, so a refused request leaves
            // nothing on the server.
            return Guarded(result =>
            {
                if (DataExists(db, cmodel.DbName))
                {
                    return Refuse(result, "数据库" + cmodel.DbName + "已存在");
                }
                if (ExistAccount(db, cmodel.FullName, cmodel.UserCode))
                {
                    return Refuse(result, "账套名称或编号已存在");
                }

                DynamicParameters param = new DynamicParameters();
                param.Add("DbName", cmodel.DbName);
                param.Add("DBPath", DBPath);
                param.Add("BakPath", bakPath);
                param.Add("UserCode", cmodel.UserCode);
                param.Add("FullName", cmodel.FullName);
                param.Add("pwd", cmodel.pwd);
                param.Add("VersionNo", cmodel.VersionNo);
                // A procedure that sets no return value yields null here, which is treated as
                // failure code -1.
                int ret = ExecuteReturnValue(db, "OP_CreateAccountDB", param) ?? -1;
                if (ret != 0)
                {
                    Refuse(result, "账套数据库创建失败（" + ret + "）");
                    // This overwrites the -1 set by Refuse with the procedure's own code, forced
                    // to be negative: ret 3 becomes -3, and ret -2 stays -2.
                    result.ErrorCode = ret < 0 ? ret : -ret;
                    return result;
                }

                // This is reached only after OP_CreateAccountDB has returned 0.
                int rows = InsertAccount(db, cmodel, masterID);
                return rows > 0 ? Succeed(result) : Refuse(result, "账套登记失败");
            });
        }

        /// <summary>
        /// 把账套登记到账套列表 D9AccountList（业务员为 masterID）
        /// </summary>
        /// <returns>插入的行数</returns>
        internal static int InsertAccount(IDbConnection db, D9AccountModel cmodel, int masterID)
        {
            // A dealer given only by code (the interface sends "master" for none) is looked up in
            // DealerInfo; "master" stands for dealer 0, as at the platform's login.
            int dealerId = cmodel.DealerID;
            // The lookup runs only when no DealerID is set and a code is given: DealerCode "D01"
            // is looked up, while "master" or "MASTER" keeps 0, and a DealerID other than 0 skips
            // the lookup.
            if (dealerId == 0 && !string.IsNullOrEmpty(cmodel.DealerCode) && !"master".Equals(cmodel.DealerCode, StringComparison.OrdinalIgnoreCase))
            {
                // When no dealer has that code, the query yields null, which becomes 0.
                dealerId = db.ExecuteScalar<int?>("select top 1 DealerID from DealerInfo where DealerCode=@DealerCode", new { DealerCode = cmodel.DealerCode }) ?? 0;
            }

            // Deleted is fixed at 0 and CreateDate comes from the database server's clock; the
            // salesman column is filled from masterID.
            string sql = @"insert into D9AccountList (UserCode,FullName,DbName,RegisterName,PhoneNum,VersionNo,DealerID,SaleManID,Deleted,CreateDate)
                           values (@UserCode,@FullName,@DbName,@RegisterName,@PhoneNum,@VersionNo,@DealerID,@SaleManID,0,getdate())";
            // Execute returns the affected row count, so a count above 0 means the row was
            // written.
            return db.Execute(sql, new
            {
                UserCode = cmodel.UserCode,
                FullName = cmodel.FullName,
                DbName = cmodel.DbName,
                RegisterName = cmodel.RegisterName,
                PhoneNum = cmodel.PhoneNum,
                VersionNo = cmodel.VersionNo,
                DealerID = dealerId,
                SaleManID = masterID
            });
        }

        /// <summary>
        /// 修改账套列表中账套（按数据库名）的名称、编号与客户信息
        /// </summary>
        public static IResultData EditAccount(IDbConnection db, D9AccountModel model)
        {
            return Guarded(result =>
            {
                // DbName only picks the row and is not itself changed; VersionNo and DealerID are
                // left as they were.
                string sql = @"update D9AccountList set UserCode=@UserCode,FullName=@FullName,RegisterName=@RegisterName,
                               PhoneNum=@PhoneNum,remark=@remark where DbName=@DbName";
                int rows = db.Execute(sql, new
                {
                    UserCode = model.UserCode,
                    FullName = model.FullName,
                    RegisterName = model.RegisterName,
                    PhoneNum = model.PhoneNum,
                    remark = model.remark,
                    DbName = model.DbName
                });
                // 0 rows means no list row had that DbName.
                return rows > 0 ? Succeed(result) : Refuse(result, "账套不存在");
            });
        }

        /// <summary>
        /// 执行过程，返回它的返回值（没有返回值时为 null）
        /// </summary>
        internal static int? ExecuteReturnValue(IDbConnection db, string procedureName, DynamicParameters param)
        {
            // The ReturnValue parameter is added to the caller's parameter object and read back
            // from it after Execute.
            param.Add("ReturnValue", dbType: DbType.Int32, direction: ParameterDirection.ReturnValue);
            db.Execute(procedureName, param, commandType: CommandType.StoredProcedure);
            // Read as int?, so a procedure that sets no return value gives null rather than an
            // exception.
            return param.Get<int?>("ReturnValue");
        }

        /// <summary>
        /// 执行 body；异常时返回失败结果（异常信息为提示）
        /// </summary>
        internal static IResultData Guarded(Func<IResultData, IResultData> body)
        {
            IResultData result = new ResultData();
            try
            {
                // body fills and returns the same result object it was given.
                return body(result);
            }
            catch (Exception ex)
            {
                // The exception message becomes the prompt, and the exception itself is kept in
                // ExResult for the caller.
                Refuse(result, ex.Message);
                result.ExResult = ex;
                return result;
            }
        }

        internal static IResultData Succeed(IResultData result)
        {
            // Error code 0 goes with success.
            result.ErrorCode = 0;
            result.IsSuccess = true;
            return result;
        }

        /// <summary>
        /// 失败：提示放在 Msg 与 CustomData（页面和接口各读其一）
        /// </summary>
        internal static IResultData Refuse(IResultData result, string msg)
        {
            // -1 is the general failure code; CreateAccount replaces it with the procedure's code
            // when the database step fails.
            result.ErrorCode = -1;
            result.IsSuccess = false;
            result.Msg = msg;
            result.CustomData = msg;
            return result;
        }

        /// <summary>
        /// 账套升级：把服务器 serverID 上的账套库升级到目标服务器和版本（存储过程 OP_AccountUpgrade，返回值0为成功）
        /// </summary>
        /// <param name="isMultiServer">配置 IsMultiServer，0为单服务器</param>
        public static IResultData AccountUpgrade(IDbConnection db, int serverID, int upgradeServerID, string upgradeVersion, string dbName, int isMultiServer)
        {
            return Guarded(result =>
            {
                // The anonymous object's property names become the procedure's parameter names.
                DynamicParameters param = new DynamicParameters(new
                {
                    ServerID = serverID,
                    UpgradeServerID = upgradeServerID,
                    UpgradeVersion = upgradeVersion,
                    DbName = dbName,
                    IsMultiServer = isMultiServer
                });
                int ret = ExecuteReturnValue(db, "OP_AccountUpgrade", param) ?? -1;
                // The message holds dbName and the code returned by the procedure, or -1 when it
                // set none.
                return ret == 0 ? Succeed(result) : Refuse(result, "账套" + dbName + "升级失败（" + ret + "）");
            });
        }
    }
}
