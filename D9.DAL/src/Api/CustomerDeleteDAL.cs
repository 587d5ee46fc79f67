using System;
using D9.Interface.Model;
using D9.Model.Api;

namespace D9.DAL.Api
{
    /// <summary>
    /// 删除账套（平台客户）
    /// </summary>
    public class CustomerDeleteDAL : DALParent
    {
        /// <summary>
        /// 在主库客户表中把客户标为已删除
        /// </summary>
        /// <param name="model">客户信息（CustomerKey）</param>
        /// <returns>返回执行结果</returns>
        public IResultData DeleteDate(CustomerRegisterModel model)
        {
            try
            {
                // The row is only flagged (IsDelete), so the account database stays as it is.
                string sql = "update Customer set IsDelete=1 where Customerkey=@CustomerKey";
                this.Db.AddParameter("@CustomerKey", model.CustomerKey);
                if (this.Db.ExecuteNonQuerySQL(sql) > 0)
                {
                    return ZTInfoBinding.Success();
                }
                return ZTInfoBinding.Failure("账套" + model.CompanyName + "不存在");
            }
            catch (Exception ex)
            {
                return ZTInfoBinding.Failure("删除失败：" + ex.Message);
            }
        }
    }
}
