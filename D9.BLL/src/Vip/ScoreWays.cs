using System.Collections.Generic;
using D9.Model.Vip;
using D9.Interface.Model;

namespace D9.BLL.Vip
{
    /// <summary>
    /// 积分方式
    /// </summary>
    public abstract class ScoreWays
    {
        /// <summary>
        /// Filled by the concrete GetIntegral and handed to BillScore by ScoreWayManager.
        /// </summary>
        public List<VipCardScoreDetail> listScoreDetail = new List<VipCardScoreDetail>();
        /// <summary>
        /// 待会员信息
        /// </summary>
        public VipCard VipInfo { get; set; }
        /// <summary>
        /// 会员类型
        /// </summary>
        public VipCardType VipType { get { return this.VipInfo.VipType; } }

        /// <summary>
        /// 构造函数
        /// </summary>
        public ScoreWays(VipCard vipinfo) { }

        /// <summary>
        /// 计算积分
        /// </summary>
        internal abstract int GetIntegral<T>(T date) where T : IModel;
    }
}
