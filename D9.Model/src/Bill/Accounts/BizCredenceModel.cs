namespace D9.Model.Bill.Accounts
{
    /// <summary>
    /// 业务传票
    /// </summary>
    public class BizCredenceModel : BillModel<BizCredenceDetail>
    {
    }

    /// <summary>
    /// 业务传票明细
    /// </summary>
    public class BizCredenceDetail : MoneyBillDetail
    {
        /// <summary>
        /// 账户Id
        /// </summary>
        public int FinanceID;
        /// <summary>
        /// 往来单位Id
        /// </summary>
        public int BTypeID;
        /// <summary>
        /// 经手人id
        /// </summary>
        public int ElyID;
        /// <summary>
        /// 部门ID
        /// </summary>
        public int DeptID;
        /// <summary>
        /// 账户名称
        /// </summary>
        public string FinanceName = "";
        /// <summary>
        /// 往来单位
        /// </summary>
        public string BTypeName = "";
        /// <summary>
        /// 经手人
        /// </summary>
        public string ElyName = "";
        /// <summary>
        /// 部门名称
        /// </summary>
        public string DeptName = "";
        /// <summary>
        /// 摘要
        /// </summary>
        public string Summary = "";
        /// <summary>
        /// 借方金额
        /// </summary>
        public decimal JTotal;   //借方
        /// <summary>
        /// 贷方金额
        /// </summary>
        public decimal DTotal;  //贷方
    }
}
