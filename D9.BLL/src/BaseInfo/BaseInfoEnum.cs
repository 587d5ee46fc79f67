using D9.Model;

namespace D9.BLL.BaseInfo
{
    /// <summary>
    /// Values are set explicitly and fall into groups with gaps: 1 to 8, 30 to 38, 86 to 93. A new
    /// member needs a number no other member uses. Otherwise two kinds become indistinguishable
    /// once cast to or from int.
    /// </summary>
    public enum BaseInfoType
    {
        /// <summary>
        /// None is zero, so it is the value of any BaseInfoType field that was never assigned. It
        /// also comes out of default(BaseInfoType).
        /// </summary>
        None = 0,
        #region 基本资料
        /// <summary>
        /// 商品
        /// </summary>
        ProductInfo = 1,
        #region 树形资料
        /// <summary>
        /// 选项卡管理
        /// </summary>
        TreeNodeManage = 2,
        #endregion
        /// <summary>
        /// 往来单位
        /// </summary>
        BtypeInfo = 3,
        /// <summary>
        /// 仓库
        /// </summary>
        KtypeInfo = 4,
        /// <summary>
        /// 结算账户
        /// </summary>
        BDFinanceBLL = 5,
        /// <summary>
        /// 属性组
        /// </summary>
        AttributeGroupBLL = 6,
        /// <summary>
        /// 多条码
        /// </summary>
        MultPtypeCodeBLL = 7,
        /// <summary>
        /// 自定义基础资料
        /// </summary>
        CustomBaseBLL = 8,
        #endregion
        #region 字典表
        /// <summary>
        /// 仓库类别
        /// </summary>
        TCKtypeBLL = 30,
        /// <summary>
        /// 员工类别
        /// </summary>
        TCEtypeBLL = 31,
        /// <summary>
        /// 商品类别
        /// </summary>
        TCPTtypeBLL = 32,
        /// <summary>
        /// 往来单位类别
        /// </summary>
        TCBtypeBLL = 33,
        /// <summary>
        /// 配送方式
        /// </summary>
        TCDtypeBLL = 34,
        /// <summary>
        /// 商品品牌
        /// </summary>
        TCPtypeBLL = 35,
        /// <summary>
        /// 地区类别
        /// </summary>
        TCAreaTypeBLL = 36,
        /// <summary>
        /// 售价类别
        /// </summary>
        TCAtypeBLL = 37,
        /// <summary>
        /// 操作人员类型表BLL
        /// </summary>
        TCOperatorBLL = 38,
        #endregion
        #region 权限资料
        /// <summary>
        /// 操作员
        /// </summary>
        RoleBLL = 86,
        /// <summary>
        /// 员工资料
        /// </summary>
        EtypeBLL = 87,
        /// <summary>
        /// 行政机构
        /// </summary>
        DeptBLL = 88,
        /// <summary>
        /// 行政机构树形
        /// </summary>
        DeptTreeBLL = 89,
        #endregion
        #region 成分分析单
        /// <summary>
        /// 成分分析单
        /// </summary>
        PtypeAttributeListBLL = 90,
        #endregion
        /// <summary>
        /// This member and the next sit outside any region. They continue the sequence after
        /// PtypeAttributeListBLL (90), ahead of ProduceModelBill (93).
        /// </summary>
        AreaType = 91,
        /// <summary>
        /// 92 is taken here, so ProduceModelBill had to use 93.
        /// </summary>
        KtypePt = 92,
        #region 生产管理
        /// <summary>
        /// 生产型商品成本单
        /// </summary>
        ProduceModelBill = 93,
        #endregion
        /// <summary>
        /// 默认模型，没有对应的业务类
        /// </summary>
        DefaultModel = 94,
        /// <summary>
        /// 常用单位
        /// </summary>
        UnitCommonListBLL = 95,
    }

    /// <summary>
    /// 财务项目
    /// </summary>
    [EnumDescription("", "财务项目", 1)]
    public enum FinanceItem
    {
        /// <summary>
        /// 收支账户
        /// </summary>
        [EnumDescription("00001", "收支账户", 2)]
        BOfP = 2,
        /// <summary>
        /// 收入项目
        /// </summary>
        [EnumDescription("00002", "收入项目", 3)]
        InCome = 3,
        /// <summary>
        /// 支出项目
        /// </summary>
        [EnumDescription("00003", "支出项目", 4)]
        Expenses = 4,
        /// <summary>
        /// 资产类
        /// </summary>
        [EnumDescription("00004", "资产类", 4)]
        Assets = 32,
        /// <summary>
        /// 负债类
        /// </summary>
        [EnumDescription("00005", "负债类", 4)]
        Liabilities = 36,
    }
    
}
