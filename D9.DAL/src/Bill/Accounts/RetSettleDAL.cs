/*
 * Reads the business bills that a payment or receipt bill has settled, and writes a settlement,
 * each through one procedure.
 */
using System.Data;
using Galbenia.Web.Script;

namespace D9.DAL.Bill.Accounts
{
    /// <summary>
    /// 付款单、收款单的回款结算：单据已结算到的往来单据，结算的写入
    /// </summary>
    public class RetSettleDAL : DALParent
    {
        /// <summary>
        /// 付款单（401）或收款单（402）的回款单内容：已结算到它的往来单据
        /// </summary>
        public DataTable QueryRetSettle(int billNo, int billType)
        {
            Db.AddParameter("@BillNo", billNo);
            Db.AddParameter("@BillTypeID", billType);
            // The parameters added just above are the ones this procedure call receives.
            return Db.ExecuteProcedure("UP_PD_QueryRetSettle");
        }

        /// <summary>
        /// 写入回款结算（参数取自页面提交的同名项）
        /// </summary>
        public void SaveRetSettle(IHashObject param)
        {
            // The submitted entries are passed to the procedure unchanged.
            Db.ExecuteProcedure("UP_PD_SaveRetSettle", param);
        }
    }
}
