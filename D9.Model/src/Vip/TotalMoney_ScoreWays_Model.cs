using D9.Interface.Model;
using D9.Model.Bill;
using D9.Model.OSMgt;
using Galbenia.Web.Script;
using Galbenia;

namespace D9.Model.Vip
{
    /// <summary>
    /// 单据总金额赠积分参数类
    /// </summary>
    public class TotalMoney_ScoreWays_Model:IModel
    {
        /// <summary>
        /// 单据总金额
        /// </summary>
        public decimal TotalMoney { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType BillTypeID;
    }
}
