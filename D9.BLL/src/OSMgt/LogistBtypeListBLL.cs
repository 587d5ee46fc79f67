using Galbenia.Web.Script;
using D9.BLL.BaseInfo.BtypeInfo;

namespace D9.BLL.OSMgt
{
    /// <summary>
    /// 物流商家档案: the carriers and merchants the shop service answers are written to the
    /// counterparties, as the counterparty page does.
    /// </summary>
    public class LogistBtypeListBLL
    {
        /// <summary>
        /// 将物流承运商、商家信息（接口的应答）插入往来单位
        /// </summary>
        public bool InsertLogistBType(IHashObject data)
        {
            return new BtypeInfo().InsertLogistBType(data);
        }
    }
}
