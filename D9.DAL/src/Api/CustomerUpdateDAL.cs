/*
 * Updates the master Customer row for a renewal or change of user count, matched by CustomerKey.
 * When a row changed, it then passes the authorisation key, user count and expiry date on to the
 * account database's D9ZTInfo through ZTInfoBinding.
 */
using System;
using D9.Interface.Model;
using D9.Model.Api;

namespace D9.DAL.Api
{
    /// <summary>
    /// 账套更新（续费、用户数、授权）
    /// </summary>
    public class CustomerUpdateDAL : DALParent
    {
        /// <summary>
        /// 更新客户资料与到期日、用户数；到期日、用户数和授权码同时写进账套库的 D9ZTInfo
        /// </summary>
        /// <param name="model">客户信息</param>
        /// <returns>返回执行结果</returns>
        public IResultData UpdateData(CustomerRegisterModel model)
        {
            try
            {
                string sql = @"update Customer set CompanyName=@CompanyName,Area=@Area,Comment=@Comment,Contacts=@Contacts,
                                TEL=@TEL,ExpiringDate=@ExpiringDate,UserNum=@UserNum where Customerkey=@CustomerKey";
                this.Db.AddParameter("@CompanyName", model.CompanyName);
                this.Db.AddParameter("@Area", model.Area);
                this.Db.AddParameter("@Comment", model.Comment);
                this.Db.AddParameter("@Contacts", model.Contacts);
                this.Db.AddParameter("@TEL", model.TEL);
                this.Db.AddParameter("@ExpiringDate", model.ExpiringDate);
                this.Db.AddParameter("@UserNum", model.UserNum);
                this.Db.AddParameter("@CustomerKey", model.CustomerKey);
                // An unknown key stops here, before D9ZTInfo is touched.
                if (this.Db.ExecuteNonQuerySQL(sql) <= 0)
                {
                    return ZTInfoBinding.Failure("账套" + model.CompanyName + "不存在");
                }

                // Authorkey is not a column of the update above, so it only reaches D9ZTInfo.
                // Fields not set here keep their defaults in the model passed on. An exception
                // here is reported as a failure after the Customer row has already changed.
                ZTInfoBinding.UpdateZTInfoOfCustomer(this.Db, model.CustomerKey, new CustomerRegisterModel
                {
                    Authorkey = model.Authorkey,
                    UserNum = model.UserNum,
                    ExpiringDate = model.ExpiringDate
                });
                return ZTInfoBinding.Success();
            }
            catch (Exception ex)
            {
                return ZTInfoBinding.Failure("更新失败：" + ex.Message);
            }
        }
    }
}
