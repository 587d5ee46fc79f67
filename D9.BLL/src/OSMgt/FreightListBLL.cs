using System.Collections;
using D9.BLL.SysSet;
using D9.DAL.OSMgt;
using D9.Interface.Model;

namespace D9.BLL.OSMgt
{
    /// <summary>
    /// 运费单: saves the freight fee bills downloaded from the shop service and generates the chosen
    /// ones, for the signed-in operator.
    /// </summary>
    [AutoCreateDAL]
    public class FreightListBLL : BLLParent<FreightListDAL, Interface.Model.IModel>
    {
        /// <summary>
        /// 保存下载的运费单
        /// </summary>
        public IResultData InsertFreightBill(IList data)
        {
            return ResultOf.Run(this, () => DAL.InsertFreightBill(data, SessionManager.UserID));
        }

        /// <summary>
        /// 生成运费单
        /// </summary>
        public IResultData SaveFreight(IList data)
        {
            return ResultOf.Run(this, () => DAL.SaveFreight(data, SessionManager.UserID));
        }
    }
}
