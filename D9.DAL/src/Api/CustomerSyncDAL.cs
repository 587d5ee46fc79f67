/*
 * Syncs a customer from the platform. bindDb writes the platform's account-set data into the
 * account database's D9ZTInfo. getdbname finds a live customer's database by CustomerID.
 * UpdateCustomer overwrites the master Customer row that has that CustomerID.
 */
using System;
using D9.Interface.Model;
using D9.Model.Api;

namespace D9.DAL.Api
{
    /// <summary>
    /// 账套同步
    /// </summary>
    public class CustomerSyncDAL : DALParent
    {
        /// <summary>
        /// 绑定资质库信息：把平台的账套信息写进账套库（model.DBName）的 D9ZTInfo
        /// </summary>
        /// <param name="model">客户信息</param>
        /// <returns>返回执行结果</returns>
        public IResultData bindDb(CustomerRegisterModel model)
        {
            // Shares ZTInfoBinding.BindDb with BindZTDAL.bindDb, so both write D9ZTInfo the same
            // way.
            return ZTInfoBinding.BindDb(this.Db, model);
        }

        /// <summary>
        /// 客户的账套数据库名；客户不存在时返回空串
        /// </summary>
        /// <param name="id">客户ID</param>
        public string getdbname(string id)
        {
            this.Db.AddParameter("@CustomerID", id);
            // Rows flagged IsDelete are excluded, so a deleted customer gives an empty string, the
            // same as an unknown id.
            object dbname = this.Db.ExecuteScalerSQL("select top 1 DBName from Customer where CustomerID=@CustomerID and IsDelete=0");
            // DBNull is not null, so a live row whose DBName is NULL gives "" through ToString
            // rather than the empty-string branch.
            return dbname == null ? string.Empty : dbname.ToString();
        }

        /// <summary>
        /// 用平台的客户资料更新主库客户表
        /// </summary>
        /// <param name="model">客户信息</param>
        /// <returns>返回执行结果</returns>
        public IResultData UpdateCustomer(CustomerRegisterModel model)
        {
            try
            {
                // The row is matched by CustomerID, and Customerkey is one of the fields
                // overwritten. A customer can therefore get a new key here, which later calls
                // keyed by CustomerKey must use.
                string sql = @"update Customer set ServerID=@ServerID,AppID=@AppID,CompanyName=@CompanyName,Contacts=@Contacts,TEL=@TEL,
                                UserNum=@UserNum,CreatDate=@CreatDate,ExpiringDate=@ExpiringDate,Area=@Area,Comment=@Comment,
                                Customerkey=@CustomerKey,ZTName=@ZTName where CustomerID=@CustomerID";
                this.Db.AddParameter("@ServerID", model.ServerID);
                this.Db.AddParameter("@AppID", model.AppID);
                this.Db.AddParameter("@CompanyName", model.CompanyName);
                this.Db.AddParameter("@Contacts", model.Contacts);
                this.Db.AddParameter("@TEL", model.TEL);
                this.Db.AddParameter("@UserNum", model.UserNum);
                this.Db.AddParameter("@CreatDate", model.CreatDate);
                this.Db.AddParameter("@ExpiringDate", model.ExpiringDate);
                this.Db.AddParameter("@Area", model.Area);
                this.Db.AddParameter("@Comment", model.Comment);
                this.Db.AddParameter("@CustomerKey", model.CustomerKey);
                this.Db.AddParameter("@ZTName", model.ZTName);
                // model.ID is the value matched against CustomerID.
                this.Db.AddParameter("@CustomerID", model.ID);
                if (this.Db.ExecuteNonQuerySQL(sql) > 0)
                {
                    return ZTInfoBinding.Success();
                }
                // Zero rows means no Customer row has this CustomerID. A deleted row is matched as
                // well, because IsDelete is not checked here.
                return ZTInfoBinding.Failure("账套" + model.CompanyName + "不存在");
            }
            catch (Exception ex)
            {
                return ZTInfoBinding.Failure("同步失败：" + ex.Message);
            }
        }
    }
}
