using D9.Interface.Model;
using D9.Model.Api;

namespace D9.DAL.Api
{
    /// <summary>
    /// 绑定账套
    /// </summary>
    public class BindZTDAL : DALParent
    {
        /// <summary>
        /// 在主库客户表登记平台客户与其账套库
        /// </summary>
        /// <param name="model">客户信息</param>
        /// <returns>返回执行结果</returns>
        public IResultData insertD9master(CustomerRegisterModel model)
        {
            return ZTInfoBinding.SaveCustomer(this.Db, model, null);
        }

        /// <summary>
        /// 绑定资质库信息：把平台的账套名称、授权码、用户数、到期日和创建日期写进账套库（model.DBName）的 D9ZTInfo
        /// </summary>
        /// <param name="model">客户信息</param>
        /// <returns>返回执行结果</returns>
        public IResultData bindDb(CustomerRegisterModel model)
        {
            return ZTInfoBinding.BindDb(this.Db, model);
        }
    }
}
