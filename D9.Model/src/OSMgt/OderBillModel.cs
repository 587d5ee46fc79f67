using System;
using System.Collections.Generic;
using D9.Interface.Model;

namespace D9.Model.OSMgt
{
    /// <summary>
    ///对当日订单进行审核并生成商场单据使用 
    /// </summary>
    public class OderBillModel
    {
        /// <summary>
        /// 物流机构编码
        /// </summary>
        public string LogistBTypeCode = "";//物流公司编码  
        /// <summary>
        /// 订单创建日期
        /// </summary>
        public DateTime BillDate = DateTime.Now;
        /// <summary>
        /// 商城单据号
        /// </summary>
        public long BillNo = 0;
        //订单对应的明细
        public List<OrderBillDetail> Details = new List<OrderBillDetail>();
        /// <summary>
        /// 订单对应的门店
        /// </summary>
        public int ElyID = 0;
        /// <summary>
        /// 订单对应的仓库
        /// </summary>
        public int WhsID = 0;
        /// <summary>
        /// 是否修改过单据
        /// </summary>
        public bool ModifyBill = false;
        /// <summary>
        /// 是否修改过单据明细
        /// </summary>
        public bool ModifyDetail = false;

    }

    //订单明细
    public class OrderBillDetail
    {
        #region 商品基本信息
        /// <summary>
        /// 商品ID
        /// </summary>
        public int GoodsID = 0;
        /// <summary>
        /// 商控分类ID
        /// </summary>
        public int Ppt1ID = 0;
        /// <summary>
        /// 商控分类2ID
        /// </summary>
        public int Ppt2ID = 0;
        /// <summary>
        /// 门店货位ID
        /// </summary>
        public int WhsPtID = 0;
        /// <summary>
        /// 基本单位ID
        /// </summary>
        public int UnitID = 0;
        #endregion

        #region 商品其他信息
        /// <summary>
        /// 基本单位数量
        /// </summary>
        public decimal Qty = 0;
        /// <summary>
        /// 零售价（套用价格体系ID）
        /// </summary>
        public decimal Price = 0;
        /// <summary>
        /// 零售金额=基本单位数量*零售价，保留2位有效数字
        /// </summary>
        public decimal Total = 0;
        /// <summary>
        /// 赠品标志
        /// </summary>
        public int Gift = 0;
        /// <summary>
        /// 名称
        /// </summary>
        public string OSGoodsName = "";
        /// <summary>
        /// 商家编码
        /// </summary>
        public string MerchantCode = "";
        /// <summary>
        /// 尺码名称
        /// </summary>
        public string PropsName = "";

        /// <summary>
        /// 交易手续费
        /// </summary>
        public decimal MallFee = 0;

        #endregion
    }
}
