using System.Collections.Generic;
using D9.Interface.Model;
using D9.Model.Bill;
using D9.Model.OSMgt;
using Galbenia.Web.Script;
using Galbenia;

namespace D9.Model.Vip
{
    /// <summary>
    /// 商品赠积分方式类
    /// </summary>
    public class Goods_ScoreWay_Model : IModel
    {
        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType BillTypeID;

        /// <summary>
        /// 赠送详细参数
        /// </summary>
        public List<ScoreDetail> Details = new List<ScoreDetail>();
    }

    /// <summary>
    /// 赠积分详细
    /// </summary>
    public class ScoreDetail
    {
        /// <summary>
        /// 折前金额
        /// </summary>
        public decimal DiscTotal;
        /// <summary>
        /// GoodsID, GoodsTypeID and ScoreGoodsID are plain int fields, so they hold 0 when not set.
        /// </summary>
        public int GoodsID;
        public int GoodsTypeID;
        public int ScoreGoodsID;
        /// <summary>
        /// Path and CentDesc start empty rather than null, so string operations on them work before
        /// assignment.
        /// </summary>
        public string Path = string.Empty;

        /// <summary>
        /// 计分金额
        /// </summary>
        public decimal ScoreTotal;

        /// <summary>
        /// 赠送积分
        /// </summary>
        public int ScoreCent;
        public string CentDesc = string.Empty;
    }
}
