/*
 * Checks the administrator password and runs a whole-system rebuild through one stored procedure.
 * CheckAdminPwd hashes the supplied password and compares it with the PASSWORD stored for the
 * operator whose ElyID is 1. Rebuild passes the caller's clear-flags and the current time to
 * UP_PD_SysRebuild inside a transaction on the shared Db from DALParent. It reports the outcome
 * through the result object instead of throwing.
 */
using System;
using System.Data;

using Galbenia.Task;
using Galbenia.Web.Script;
using D9.Common;
using D9.Interface.Model;

namespace D9.DAL.SysSet
{
    public class SysRebuildDAL : DALParent
    {
        private string queryAdminSql = "SELECT [PASSWORD] FROM SS_Operator WHERE ElyID = 1";

        #region 检查超管密码
        /// <summary>
        /// 检查超管密码
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public bool CheckAdminPwd(IHashObject data)
        {
            // The check is plain string equality with the column text, so the stored value must be
            // in exactly the form StringHelper.MD5Encoding returns.
            string passWord = StringHelper.MD5Encoding(data["AdminPwd"].ToString());
            DataRow row = Db.ExecuteFirstRowSQL(queryAdminSql);
            if (row["PASSWORD"].ToString() == passWord)
                return true;
            else
                return false;
        } 
        #endregion

        #region 系统重建
        /// <summary>
        /// 系统重建
        /// </summary>
        public void Rebuild(IHashObject data, ref IResultData result)
        {
            // IsSuccess starts as failure so that any exception below leaves it false.
            result.IsSuccess = false;
            try
            {
                Db.BeginTransaction();

                Db.AddParameter("@ClearDraft", data.GetValue<bool>("ClearDraft"));
                Db.AddParameter("@ClearFundsQc", data.GetValue<bool>("ClearFundsQc"));
                Db.AddParameter("@ClearBTypeQc", data.GetValue<bool>("ClearBTypeQc"));
                Db.AddParameter("@ClearStockQc", data.GetValue<bool>("ClearStockQc"));
                Db.AddParameter("@ClearPriceTrail", data.GetValue<bool>("ClearPriceTrail"));
                Db.AddParameter("@ClearIEQc", data.GetValue<bool>("ClearIEQc"));
                // StartDate comes from the server clock at call time, not from data.
                Db.AddParameter("@StartDate", DateTime.Now);
                Db.ExecuteNonQueryProcedure("UP_PD_SysRebuild");

                // The commit runs only if a transaction is still open on Db.
                if (Db.HasBegunTransaction)
                {
                    Db.CommitTransaction();
                }

                result.IsSuccess = true;
            }
            catch (Exception ex)
            {
                if (Db.HasBegunTransaction)
                {
                    Db.RollbackTransaction();
                }
                // The exception is not rethrown; callers see only IsSuccess false and the message
                // text in CustomData.
                result.CustomData = ex.Message;
            }
        } 
        #endregion
    }
}
