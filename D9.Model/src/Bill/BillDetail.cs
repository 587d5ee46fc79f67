using System.Collections.Generic;
using D9.Interface.Model;

namespace D9.Model.Bill
{
    /// <summary>
    /// 单据明细基类
    /// </summary>
    public class BillDetail
    {
        /// <summary>
        /// 单据流水
        /// </summary>
        public long DID = 0;
        /// <summary>
        /// 单据类型
        /// </summary>
        public int BillType { get; set; }
        /// <summary>
        /// 单据分录类型
        /// </summary>
        public int DetailType { get; set; }
        /// <summary>
        /// 扩展
        /// </summary>
        public int DetailID { get; set; }
        /// <summary>
        /// 数值型备用自定义字段1
        /// </summary>
        public decimal DetailNumberDefined1 = -9999;
        /// <summary>
        /// 数值型备用自定义字段2
        /// </summary>
        public decimal DetailNumberDefined2 = -9999;
        /// <summary>
        /// 数值型备用自定义字段3
        /// </summary>
        public decimal DetailNumberDefined3 = -9999;
        /// <summary>
        /// 数值型备用自定义字段4
        /// </summary>
        public decimal DetailNumberDefined4 = -9999;
        /// <summary>
        /// 数值型备用自定义字段5
        /// </summary>
        public decimal DetailNumberDefined5 = -9999;
        /// <summary>
        /// 数值型备用自定义字段6
        /// </summary>
        public decimal DetailNumberDefined6 = -9999;
        /// <summary>
        /// 数值型备用自定义字段7
        /// </summary>
        public decimal DetailNumberDefined7 = -9999;
        /// <summary>
        /// 数值型备用自定义字段8
        /// </summary>
        public decimal DetailNumberDefined8 = -9999;
        /// <summary>
        /// 数值型备用自定义字段9
        /// </summary>
        public decimal DetailNumberDefined9 = -9999;
        /// <summary>
        /// 数值型备用自定义字段10
        /// </summary>
        public decimal DetailNumberDefined10 = -9999;
        /// <summary>
        /// 文本型备用自定义字段1
        /// </summary>
        public string DetailTaxtDefined1;
        /// <summary>
        /// 文本型备用自定义字段2
        /// </summary>
        public string DetailTaxtDefined2;
        /// <summary>
        /// 文本型备用自定义字段3
        /// </summary>
        public string DetailTaxtDefined3;
        /// <summary>
        /// 文本型备用自定义字段4
        /// </summary>
        public string DetailTaxtDefined4;
        /// <summary>
        /// 文本型备用自定义字段5
        /// </summary>
        public string DetailTaxtDefined5;
        /// <summary>
        /// 文本型备用自定义字段6
        /// </summary>
        public string DetailTaxtDefined6;
        /// <summary>
        /// 文本型备用自定义字段7
        /// </summary>
        public string DetailTaxtDefined7;
        /// <summary>
        /// 文本型备用自定义字段8
        /// </summary>
        public string DetailTaxtDefined8;
        /// <summary>
        /// 文本型备用自定义字段9
        /// </summary>
        public string DetailTaxtDefined9;
        /// <summary>
        /// 文本型备用自定义字段10
        /// </summary>
        public string DetailTaxtDefined10;
        /// <summary>
        /// 文本型备用自定义字段11
        /// </summary>
        public string DetailTaxtDefined11;
        /// <summary>
        /// 文本型备用自定义字段12
        /// </summary>
        public string DetailTaxtDefined12;
        /// <summary>
        /// 文本型备用自定义字段13
        /// </summary>
        public string DetailTaxtDefined13;
        /// <summary>
        /// 文本型备用自定义字段14
        /// </summary>
        public string DetailTaxtDefined14;
        /// <summary>
        /// 文本型备用自定义字段15
        /// </summary>
        public string DetailTaxtDefined15;
        /// <summary>
        /// 日期型备用自定义字段1
        /// </summary>
        public string DetailDateDefined1;
        /// <summary>
        /// 日期型备用自定义字段2
        /// </summary>
        public string DetailDateDefined2;
        /// <summary>
        /// 日期型备用自定义字段3
        /// </summary>
        public string DetailDateDefined3;
    }
    /// <summary>
    /// 商品单据明细基类
    /// </summary>
    public class GoodsBillDetail : BillDetail
    {
        /// <summary>
        /// 商品ID
        /// </summary>
        public int GoodsID = 0;
        /// <summary>
        /// 商品条码
        /// </summary>
        public string BarCode = string.Empty;
        /// <summary>
        /// 商品名称
        /// </summary>
        public string GoodsName = "";
        /// <summary>
        /// 商品编码
        /// </summary>
        public string GoodsNo = string.Empty;
        /// <summary>
        /// 单位ID
        /// </summary>
        public int UnitID = 0;
        /// <summary>
        /// 单位名称
        /// </summary>
        public string UnitName = string.Empty;
        /// <summary>
        /// 数量
        /// </summary>
        public decimal Qty = 0;
        /// <summary>
        /// 基本单位数量，保留6位有效数字
        /// </summary>
        public decimal BSQty = 0;
        /// <summary>
        /// 换算系数
        /// </summary>
        public decimal Convfactor = 1;
        /// <summary>
        /// 货位编号
        /// </summary>
        public string WhsPtNO = string.Empty;
        /// <summary>
        /// 明细仓库编号（导入时填写，检查后得到 WhsID）
        /// </summary>
        public string DetailWhsNO = string.Empty;
        /// <summary>
        /// 属性1的值（导入时填写，检查后得到 Ppt1ID）
        /// </summary>
        public string Ppt1Value = string.Empty;
        /// <summary>
        /// 属性2的值（导入时填写，检查后得到 Ppt2ID）
        /// </summary>
        public string Ppt2Value = string.Empty;
        /// <summary>
        /// 是否赠品：是、否（导入时填写，检查后得到 Gift）
        /// </summary>
        public string GiftStr = string.Empty;
        /// <summary>
        /// 批次
        /// </summary>
        public string BatchNumber = string.Empty;
        /// <summary>
        /// 生产日期yyyy-MM-dd
        /// </summary>
        public string ProductDate = string.Empty;
        /// <summary>
        /// 到期日期yyyy-MM-dd
        /// </summary>
        public string EndDate = string.Empty;
        /// <summary>
        /// 备注
        /// </summary>
        public string Remark = string.Empty;
        /// <summary>
        /// 序列号集合
        /// </summary>
        public List<BillSerial> Serials = new System.Collections.Generic.List<BillSerial>();
    }

    /// <summary>
    /// 金额单据明细基类
    /// </summary>
    public class MoneyBillDetail : BillDetail
    {

    }
}
