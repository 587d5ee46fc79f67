namespace D9.Model
{
    /// <summary>
    /// 操作员权限编号（jurID）：前面5位是菜单编号（MenuID），后面2位是权限（10 查看，11 修改）
    /// </summary>
    public static class LimitID
    {
        /// <summary>
        /// 单据中的商品、往来单位档案明细（菜单 18100 往来单位明细，18101 单据商品档案明细）
        /// </summary>
        public enum 商品参数
        {
            往来单位明细查看 = 1810010,
            往来单位明细修改 = 1810011,
            单据商品档案明细查看 = 1810110,
            单据商品档案明细修改 = 1810111
        }

        /// <summary>
        /// 商品盘点单（菜单 2007）：新建、修改是盘点单列表（Report/Stock/StockCheck）的权限，
        /// 修改制单日期、查询打印记录是单据页面（BillPageParent）的权限
        /// </summary>
        public enum 盘点单
        {
            新建 = 1430010,
            修改 = 1430110,
            修改制单日期 = 1710510,
            查询打印记录 = 1712010
        }

        /// <summary>
        /// 销售发票（菜单 3547）的审核、弃审：发票的审核、反审核权限，进货发票（Bill/Buy/BuyInvoice）按同样的编号取得
        /// </summary>
        public enum 销售发票
        {
            立即审核 = 1630310,
            弃审 = 1630410
        }

        /// <summary>
        /// 会员卡积分明细（Report/Vip/VipCardCentDetail）：代码没有给出修改期初积分的编号，
        /// 取会员卡管理查看积分明细（2020410）所在菜单 20204 的修改权限 11
        /// </summary>
        public enum 会员卡积分明细
        {
            修改期初积分 = 2020411
        }

        /// <summary>
        /// 单据编辑（菜单 171xx，单据共用的权限）：代码没有给出修改他人单据数据的编号，
        /// 取该组中没有用到的 17104
        /// </summary>
        public enum 单据编辑
        {
            修改他人单据数据 = 1710410
        }
    }
}
