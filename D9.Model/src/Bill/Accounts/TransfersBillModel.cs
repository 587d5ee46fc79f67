/*
 * Is a header with a main FinanceID and a separate FeeFinanceID and FeeTotal, plus PayRecTotal and
 * Total. Names start empty and amounts start at zero.
 */
namespace D9.Model.Bill.Accounts
{
    /// <summary>
    /// 描述：转账单
    /// 创建时间：2014-01-04
    /// </summary>
    public class TransfersBillModel : BillModel<TransfersBillDetail>
    {
        public int FinanceID = default(int);

        public string FinanceName = "";

        public string ElyName = "";

        public decimal PayRecTotal = default(decimal);

        public int FeeFinanceID = default(int);

        public decimal FeeTotal = default(decimal);

        public decimal Total = default(decimal);
    }
}
