using D9.Model.Bill.Accounts;
using System;
using System.Collections.Generic;

namespace D9.Model.Bill
{
    /// <summary>
    /// 单据记账参数
    /// </summary>
    public class BillPostModel
    {
        /// <summary>
        /// 单据编号
        /// </summary>
        public long BillNo = 0;
        /// <summary>
        /// 单据日期
        /// </summary>
        public DateTime BillDate;
        /// <summary>
        /// 收款类型
        /// </summary>
        public int FinanceID = 0;
        /// <summary>
        /// 往来ID
        /// </summary>
        public int BTypeID = 0;
        /// <summary>
        /// 部门/门店ID
        /// </summary>
        public int ElyID = 0;
        /// <summary>
        /// 单据类型
        /// </summary>
        public int BillType = 0;
        /// <summary>
        /// 仓库ID
        /// </summary>
        public int WhsID = 0;
        /// <summary>
        /// 部门ID
        /// </summary>
        public int DeptID = 0;
        /// <summary>
        /// 单据金额
        /// </summary>
        public decimal Total = 0;
        /// <summary>
        /// 往来金额
        /// </summary>
        public decimal BPTotal = 0;
        /// <summary>
        /// 收支金额
        /// </summary>
        public decimal PayRecTotal = 0;
        /// <summary>
        /// 本次优惠
        /// </summary>
        public decimal Privilege = 0;
        /// <summary>
        /// 本次核销
        /// </summary>
        public decimal BanlanceTotal = 0;
        /// <summary>
        /// 往来单位认定标志
        /// 0不认定
        /// 1认定往来单位（应收应付）
        /// </summary>
        public int IsAccounts = 0;
        /// <summary>
        /// 物流机构
        /// </summary>
        public int LogistBtypeID = 0;
        /// <summary>
        /// 运费
        /// </summary>
        public decimal Freight = 0;
        /// <summary>
        /// 运杂费收支类型
        /// </summary>
        public int FreightType = 0;
        /// <summary>
        /// 运费金额
        /// </summary>
        public decimal FreightTotal = 0;
        /// <summary>
        /// 运费款项类型
        /// </summary>
        public int FreightFinanceID = 0;
        /// <summary>
        /// 其它费用金额
        /// </summary>
        public decimal FeeTotal = 0;
        /// <summary>
        /// 其它费用款项类型
        /// </summary>
        public int FeeFinanceID =0;
        /// <summary>
        /// 会员卡服务金额
        /// </summary>
        public decimal ServiceTotal =0;
        /// <summary>
        /// 是否商场单据
        /// </summary>
        public bool IsOS = false;
        /// <summary>
        /// 调拨申请是否允许商品验收
        /// </summary>
        public int AllotWithInspect = 0;
        /// <summary>
        /// 多笔账户记账明细
        /// </summary>
        public List<BillAccount> MulAccount = new List<BillAccount>();

    }
}
