/*
 * Updates a customer's profile fields in the master Customer table, matched by CustomerKey. When a
 * row changed, it also passes the new account-set name on to the account database's D9ZTInfo
 * through ZTInfoBinding.
 */
using System;
using D9.Interface.Model;
using D9.Model.Api;

namespace D9.DAL.Api
{
    /// <summary>
    /// 账套修改
    /// </summary>
    public class CustomerEditDAL : DALParent
    {
        /// <summary>
        /// 修改客户资料；账套名称同时写进账套库的 D9ZTInfo（登录按它查找）
        /// </summary>
        /// <param name="model">客户信息</param>
        /// <returns>返回执行结果</returns>
        public IResultData Edit(CustomerRegisterModel model)
        {
            try
            {
                string sql = @"update Customer set CompanyName=@CompanyName,Area=@Area,Comment=@Comment,
                                Contacts=@Contacts,TEL=@TEL,ZTName=@ZTName where Customerkey=@CustomerKey";
                this.Db.AddParameter("@CompanyName", model.CompanyName);
                this.Db.AddParameter("@Area", model.Area);
                this.Db.AddParameter("@Comment", model.Comment);
                this.Db.AddParameter("@Contacts", model.Contacts);
                this.Db.AddParameter("@TEL", model.TEL);
                this.Db.AddParameter("@ZTName", model.ZTName);
                this.Db.AddParameter("@CustomerKey", model.CustomerKey);
                // Zero rows means no customer has this key. The method returns here, so D9ZTInfo
                // is not touched.
                if (this.Db.ExecuteNonQuerySQL(sql) <= 0)
                {
                    return ZTInfoBinding.Failure("账套" + model.CompanyName + "不存在");
                }

                // The model passed on has only ZTName set, and the other fields keep their
                // defaults. An exception here is caught below and reported as a failure, even
                // though the Customer row was already updated.
                ZTInfoBinding.UpdateZTInfoOfCustomer(this.Db, model.CustomerKey, new CustomerRegisterModel { ZTName = model.ZTName });
                return ZTInfoBinding.Success();
            }
            catch (Exception ex)
            {
                return ZTInfoBinding.Failure("修改失败：" + ex.Message);
            }
        }
    }
}
