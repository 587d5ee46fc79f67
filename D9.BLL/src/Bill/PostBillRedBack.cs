/*
 * Reverses a posted bill. RedBack reads the bill number and type from the request and rejects
 * missing values. It then runs BillParentDAL.RedBackBill inside one transaction on a new Task. A
 * return code of 0 commits; any other code rolls back and comes back as an unsuccessful result. An
 * exception rolls back and is rethrown to the caller.
 */
using System;
using Galbenia.Task;
using Galbenia.Web.Script;
using D9.DAL.Bill;
using D9.Interface.Model;

namespace D9.BLL.Bill
{
    /// <summary>
    /// 已过账单据的红字反冲：在一个事务中由过程生成红字单据并冲回过账
    /// </summary>
    public class PostBillRedBack
    {
        /// <summary>
        /// 红字反冲
        /// </summary>
        /// <param name="data">BillNo、BillTypeID（或 BillType）</param>
        /// <returns>失败时 CustomData 为说明</returns>
        public IResultData RedBack(IHashObject data)
        {
            IResultData result = new ResultData();
            long billNo = data.GetValue<long>("BillNo", 0);
            // BillTypeID wins, and BillType is read only as its default. A request with just
            // BillType 11 gives 11; one with neither key gives 0.
            int billType = data.GetValue<int>("BillTypeID", data.GetValue<int>("BillType", 0));
            // A zero or negative number or type ends here, before any connection is opened.
            if (billNo <= 0 || billType <= 0)
            {
                result.IsSuccess = false;
                result.CustomData = "请选择要红冲的单据！";
                return result;
            }
            using (Task db = new Task(SessionManager.ConnectionString))
            {
                BillParentDAL dal = new BillParentDAL(db);
                db.BeginTransaction();
                try
                {
                    string msg;
                    // The current user's ID is passed to the reversal, and msg receives the
                    // procedure's own text.
                    int errCode = dal.RedBackBill(billType, billNo, SessionManager.UserID, out msg);
                    if (errCode != 0)
                    {
                        db.RollbackTransaction();
                        result.IsSuccess = false;
                        result.ErrorCode = errCode;
                        // An empty msg falls back to a text carrying the code. For example, code 3
                        // gives 单据红冲失败（错误码3）.
                        result.CustomData = string.IsNullOrEmpty(msg) ? string.Format("单据红冲失败（错误码{0}）", errCode) : msg;
                        return result;
                    }
                    db.CommitTransaction();
                    result.IsSuccess = true;
                }
                catch
                {
                    // Rolls back only while a transaction is still open on db, then rethrows the
                    // original exception unchanged.
                    if (db.HasBegunTransaction)
                    {
                        db.RollbackTransaction();
                    }
                    throw;
                }
            }
            return result;
        }
    }
}
