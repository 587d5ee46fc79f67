/*
 * Stops a customer's account set. ZTInfoBinding finds the customer's database from its
 * CustomerKey, and isStop is then set to 1 in that database's D9ZTInfo. The Customer table itself
 * is not changed.
 */
using System;
using D9.Interface.Model;
using D9.Model.Api;

namespace D9.DAL.Api
{
    /// <summary>
    /// 账套关停
    /// </summary>
    public class CustomerStopDAL : DALParent
    {
        /// <summary>
        /// 停用客户的账套：在其账套库的 D9ZTInfo 上置 isStop（登录时检查）
        /// </summary>
        /// <param name="model">客户信息（CustomerKey）</param>
        /// <returns>返回执行结果</returns>
        public IResultData StopCustomer(CustomerRegisterModel model)
        {
            try
            {
                // A blank name is returned for a customer with no database name, and it ends the
                // call here.
                string dbname = ZTInfoBinding.DbNameOfCustomer(this.Db, model.CustomerKey);
                if (string.IsNullOrWhiteSpace(dbname))
                {
                    return ZTInfoBinding.Failure("账套" + model.CompanyName + "不存在");
                }
                // This has no where clause, so every row of that database's D9ZTInfo is marked
                // stopped.
                string sql = string.Format("update [{0}].dbo.D9ZTInfo set isStop=1", ZTInfoBinding.QuoteName(dbname));
                // Zero rows means the database exists but its D9ZTInfo is empty.
                if (this.Db.ExecuteNonQuerySQL(sql) > 0)
                {
                    return ZTInfoBinding.Success();
                }
                return ZTInfoBinding.Failure("账套" + model.CompanyName + "的账套信息不存在");
            }
            catch (Exception ex)
            {
                return ZTInfoBinding.Failure("停用失败：" + ex.Message);
            }
        }
    }
}
