/*
 * Contains the database steps for creating a customer's account set. SaveData records the customer
 * with the id of its database server. CreateZTDAL or CreateRDSZTDAL runs a stored procedure that
 * builds the database. CreateRDSTable builds its tables. RDSInsertD9ZTInfo writes the D9ZTInfo row
 * into that database, so it only works once the database and its D9ZTInfo table exist. The
 * procedure calls share AddZTParameters and RunProcedure, which treats a return value of 0 as
 * success.
 */
using System;
using D9.Interface.Model;
using D9.Model.Api;

namespace D9.DAL.Api
{
    /// <summary>
    /// 注册账套（平台客户）
    /// </summary>
    public class CustomerRegisterDAL : DALParent
    {
        /// <summary>
        /// 在主库客户表登记客户及其账套库所在的数据库服务器
        /// </summary>
        /// <param name="model">客户信息</param>
        /// <param name="dbmodel">数据库服务器信息（D9DbInfo）</param>
        /// <returns>返回执行结果</returns>
        public IResultData SaveData(CustomerRegisterModel model, D9DBInfo_Model dbmodel)
        {
            // Without a server model, the customer is saved with a null server id.
            object dbInfoId = dbmodel == null ? null : (object)dbmodel.ID;
            return ZTInfoBinding.SaveCustomer(this.Db, model, dbInfoId);
        }

        /// <summary>
        /// 创建账套数据库（存储过程 UP_API_CreateZT，返回值0为成功）
        /// </summary>
        /// <param name="model">客户信息</param>
        /// <returns>返回执行结果</returns>
        public IResultData CreateZTDAL(CustomerRegisterModel model)
        {
            // Both create procedures receive the same six parameters. CreateRDSZTDAL adds three
            // more for the target server.
            AddZTParameters(model);
            return RunProcedure("UP_API_CreateZT", model);
        }

        /// <summary>
        /// 在数据库服务器（dbmodel）上创建账套数据库（存储过程 UP_API_CreateRDSZT，返回值0为成功）
        /// </summary>
        /// <param name="model">客户信息</param>
        /// <param name="dbmodel">数据库服务器信息</param>
        /// <returns>返回执行结果</returns>
        public IResultData CreateRDSZTDAL(CustomerRegisterModel model, D9DBInfo_Model dbmodel)
        {
            AddZTParameters(model);
            // These come from the server record that GetDbInfoDAL.GetConnstr returns.
            this.Db.AddParameter("@DbInfoID", dbmodel.ID);
            this.Db.AddParameter("@DBPath", dbmodel.DBPath);
            this.Db.AddParameter("@BakPath", dbmodel.BakPath);
            return RunProcedure("UP_API_CreateRDSZT", model);
        }

        /// <summary>
        /// 在新账套库（model.DBName）的 D9ZTInfo 写入账套信息
        /// </summary>
        /// <param name="model">客户信息</param>
        /// <param name="dbmodel">数据库服务器信息</param>
        /// <returns>返回执行结果</returns>
        public IResultData RDSInsertD9ZTInfo(CustomerRegisterModel model, D9DBInfo_Model dbmodel)
        {
            try
            {
                // The database name is set into the SQL text, wrapped in brackets by QuoteName,
                // because a database name cannot be passed as a parameter. The new set always
                // starts with isstop = 0.
                string sql = string.Format(@"insert into [{0}].dbo.D9ZTInfo (ztcode,ztname,version,authorkey,usercount,exprtime,createtime,istryout,isstop,frozen,readonly)
                                values (@ztcode,@ztname,@version,@authorkey,@usercount,@exprtime,@createtime,@istryout,0,@frozen,@readonly)",
                                ZTInfoBinding.QuoteName(model.DBName));
                this.Db.AddParameter("@ztcode", model.ZTCode);
                this.Db.AddParameter("@ztname", model.ZTName);
                this.Db.AddParameter("@version", model.Version);
                this.Db.AddParameter("@authorkey", model.Authorkey);
                this.Db.AddParameter("@usercount", model.UserNum);
                this.Db.AddParameter("@exprtime", model.ExpiringDate);
                this.Db.AddParameter("@createtime", model.CreatDate);
                this.Db.AddParameter("@istryout", model.IsTryOut);
                this.Db.AddParameter("@frozen", model.Frozen);
                this.Db.AddParameter("@readonly", model.ReadOnly);
                // One inserted row is success. Zero rows is reported as a failure.
                if (this.Db.ExecuteNonQuerySQL(sql) > 0)
                {
                    return ZTInfoBinding.Success();
                }
                return ZTInfoBinding.Failure("账套" + model.ZTName + "信息写入失败");
            }
            catch (Exception ex)
            {
                return ZTInfoBinding.Failure("账套信息写入失败：" + ex.Message);
            }
        }

        /// <summary>
        /// 在数据库服务器（dbmodel）的账套库建表（存储过程 UP_API_CreateRDSTable，返回值0为成功）
        /// </summary>
        /// <param name="dbmodel">数据库服务器信息</param>
        /// <returns>返回执行结果</returns>
        public IResultData CreateRDSTable(D9DBInfo_Model dbmodel)
        {
            // The database name is taken from the server model here, not from a customer model.
            this.Db.AddParameter("@DBName", dbmodel.DBName);
            this.Db.AddParameter("@DbInfoID", dbmodel.ID);
            // With no customer model, the failure messages show an empty account-set name.
            return RunProcedure("UP_API_CreateRDSTable", null);
        }

        /// <summary>
        /// The parameters are added in this order and read by name in the stored procedures.
        /// </summary>
        private void AddZTParameters(CustomerRegisterModel model)
        {
            this.Db.AddParameter("@DBName", model.DBName);
            this.Db.AddParameter("@ZTName", model.ZTName);
            this.Db.AddParameter("@ZTCode", model.ZTCode);
            this.Db.AddParameter("@CompanyName", model.CompanyName);
            this.Db.AddParameter("@ServerID", model.ServerID);
            this.Db.AddParameter("@Version", model.Version);
        }

        /// <summary>
        /// Turns a procedure's return value into a result. A return of 0 is success. Any other
        /// value, for example 3, gives the message "账套&lt;name&gt;创建失败（3）" with ErrorCode set to 3.
        /// An exception gives a failure with its message and no ErrorCode set.
        /// </summary>
        private IResultData RunProcedure(string procedureName, CustomerRegisterModel model)
        {
            string name = model == null ? string.Empty : model.ZTName;
            try
            {
                int ret = this.Db.ExecuteReturnValueProcedure(procedureName);
                if (ret == 0)
                {
                    return ZTInfoBinding.Success();
                }
                IResultData rd = ZTInfoBinding.Failure("账套" + name + "创建失败（" + ret + "）");
                rd.ErrorCode = ret;
                return rd;
            }
            catch (Exception ex)
            {
                return ZTInfoBinding.Failure("账套" + name + "创建失败：" + ex.Message);
            }
        }
    }
}
