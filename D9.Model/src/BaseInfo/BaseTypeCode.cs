namespace D9.Model.BaseInfo
{
    /// <summary>
    /// Each value maps to the ID column named in its description, plus a label and an order equal
    /// to the value.
    /// </summary>
    public enum BaseType
    {
        /// <summary>
        /// 往来单位
        /// </summary>
        [EnumDescription("BTypeID", "往来单位", 1)]
    Btype=1,
        /// <summary>
        /// 经手人
        /// </summary>
        [EnumDescription("ElyID", "经手人", 2)]
        Etype = 2,
        /// <summary>
        /// 部门
        /// </summary>
        [EnumDescription("DeptID", "部门", 3)]
        Dtype = 3,
        /// <summary>
        /// 仓库
        /// </summary>
        [EnumDescription("WhsID", "仓库", 4)]
        Ktype = 4,
        /// <summary>
        /// 商品
        /// </summary>
        [EnumDescription("GoodsID", "商品", 5)]
        Ptype = 5,
        /// <summary>
        /// 账户
        /// </summary>
        [EnumDescription("FinanceID", "账户", 6)]
        Atype = 6,
        /// <summary>
        /// 入库仓库
        /// </summary>
        [EnumDescription("InWhsID", "入库仓库", 7)]
        InKtype = 7,
        /// <summary>
        /// 出库仓库
        /// </summary>
        [EnumDescription("OutWhsID", "出库仓库", 8)]
        OutKtype = 8
    }

    /// <summary>
    /// 自定义资料基类型
    /// </summary>
    public enum CustBaseType
    {
        /// <summary>
        /// The first argument lists the item table and the value table, separated by a comma, and
        /// the second names the key column they share.
        /// </summary>
        None=0,
        /// <summary>
        /// 商品自定义资料
        /// </summary>
        [EnumDescription("BD_Goods_CustomItem,BD_Goods_CustomVal", "GoodsID")]
        Goods=1,
        /// <summary>
        /// 往来单位自定义单位
        /// </summary>
        [EnumDescription("BD_Btype_CustomItem,BD_Btype_CustomVal", "BTypeID")]
        Btype=2
    }

    /// <summary>
    /// 数据源
    /// </summary>
    public enum Source
    {
        /// <summary>
        /// The first argument is the table name; the second holds the ID column and the name
        /// column, separated by a comma.
        /// </summary>
        None = 0,
        /// <summary>
        /// 商品资料
        /// </summary>
        [EnumDescription("BD_Goods", "GoodsID,GoodsName")]
        Goods = 1,
        /// <summary>
        /// 往来单位
        /// </summary>
        [EnumDescription("BD_Btype", "BTypeID,BTypeName")]
        Btype=2,
        /// <summary>
        /// 仓储资料
        /// </summary>
        [EnumDescription("BD_Whs", "WhsID,WhsName")]
        Whs=3,
        /// <summary>
        /// 部门资料
        /// </summary>
        [EnumDescription("BD_Dept", "DeptID,DeptName")]
        Dept=4,
        /// <summary>
        /// 经手人资料
        /// </summary>
        [EnumDescription("BD_Employee", "ElyID,ElyName")]
        Employee=5,
        /// <summary>
        /// 自定义资料
        /// </summary>
        [EnumDescription("BD_Custom", "CustID,CustName")]
        Custom=6
    }


    /// <summary>
    /// 数据源类型
    /// </summary>
    public enum SourceType
    {
        /// <summary>
        /// Zero means no source has been chosen.
        /// </summary>
        None = 0,
        /// <summary>
        /// 手工输入
        /// </summary>
        HandInput=1,
        /// <summary>
        /// 基础信息
        /// </summary>
        Base=2,
        /// <summary>
        /// 自定义资料
        /// </summary>
        Custom=3
    }
}
