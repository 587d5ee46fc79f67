using D9.Model.Vip;
using D9.Interface.Model;

namespace D9.Model.Vip
{
    /// <summary>
    /// All amounts here are decimal, including Score, unlike the int ScoreCent and Cent used for
    /// awarded points.
    /// </summary>
    public class ScoreDeductionParams_Model : IModel
    {

        /// <summary>
        /// 单据总合计
        /// </summary>
        public decimal BillTotal { get; set; }

        /// <summary>
        /// 单据总优惠
        /// </summary>
        public decimal Privilege { get; set; }

        /// <summary>
        /// 积分 单据中的参考积分
        /// </summary>
        public decimal Score { get; set; }

        /// <summary>
        /// 计算相关输入设置
        /// </summary>
        public DeductionInputType InputType { get; set; }
    }
}
