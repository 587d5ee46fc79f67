using System;
using D9.Interface.BLL;
using D9.Model.Bill;

namespace D9.BLL.Bill
{
    /// <summary>
    /// 单据保存过账的管理：按单据类型取得过账对象
    /// </summary>
    public class BillPostManager
    {
        /// <summary>
        /// 按单据类型取得过账对象（实例名是单据类型的名称，即过账类的 Pluggable 名）
        /// </summary>
        /// <typeparam name="Tbill">单据模型</typeparam>
        /// <param name="billType">单据类型</param>
        public static IPostBill<Tbill> CreateInstall<Tbill>(BillType billType)
        {
            string name = Enum.GetName(typeof(BillType), billType);
            if (name == null)
            {
                throw new Exception(string.Format("单据类型【{0}】不存在", (int)billType));
            }
            return CreateInstall<Tbill>(name);
        }

        /// <summary>
        /// 按过账类的 Pluggable 名取得过账对象
        /// </summary>
        /// <typeparam name="Tbill">单据模型</typeparam>
        /// <param name="billName">过账类的 Pluggable 名，如 PayRecBill</param>
        public static IPostBill<Tbill> CreateInstall<Tbill>(string billName)
        {
            if (string.IsNullOrWhiteSpace(billName))
            {
                throw new Exception("未指定单据类型");
            }
            return StructureMap.ObjectFactory.GetNamedInstance<IPostBill<Tbill>>(billName);
        }
    }
}
