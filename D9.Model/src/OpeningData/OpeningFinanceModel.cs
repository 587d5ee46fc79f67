using D9.Interface.Model;

namespace D9.Model.OpeningData
{
    /// <summary>
    /// 资金开帐的数据模型
    /// </summary>
    public class OpeningFinanceModel : IModel
    {
        /// <summary>
        /// ID
        /// </summary>
        public int FundsID;

        /// <summary>
        /// 账户科目ID
        /// </summary>
        public int FinanceID;

        /// <summary>
        /// 余额
        /// </summary>
        public decimal QcBalances;
    }
}
