/*
 * Reads and writes settlement records for payment and receipt bills through a RetSettleDAL it
 * creates itself. Each call runs on a connection from CreateDbHelper.
 */
using System;
using System.Data;
using D9.DAL.Bill.Accounts;
using D9.Interface.Model;
using Galbenia.Web.Script;

namespace D9.BLL.Bill.Accounts
{
    /// <summary>
    /// 付款单、收款单的回款结算
    /// </summary>
    public class RetSettleBLL : BLLParent<RetSettleDAL, IModel>
    {
        protected override RetSettleDAL CreateDAL()
        {
            return new RetSettleDAL();
        }

        /// <summary>
        /// 回款单内容：单据已结算到的往来单据
        /// </summary>
        public DataTable GetPayRecData(int billNo, int billType)
        {
            DataTable data = null;
            // data is set inside the callback; it stays null if the callback never runs.
            CreateDbHelper(db => data = DAL.QueryRetSettle(billNo, billType));
            return data;
        }

        /// <summary>
        /// 回款结算，在一个事务中写入；失败时撤销并返回 false
        /// </summary>
        public bool RetSettleBill(IHashObject param)
        {
            bool done = false;
            CreateDbHelper(db =>
            {
                // All writes happen in one transaction, so a failed save leaves no partial
                // settlement.
                db.BeginTransaction();
                try
                {
                    DAL.SaveRetSettle(param);
                    db.CommitTransaction();
                    done = true;
                }
                catch (Exception ex)
                {
                    db.RollbackTransaction();
                    // The exception is logged and swallowed, so callers see only false.
                    Galbenia.Logging.Log.Error("回款结算失败：" + ex.Message);
                }
            });
            return done;
        }
    }
}
