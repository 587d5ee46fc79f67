using System;
using D9.Interface.Model;
using Galbenia.Task;

namespace D9.DAL
{
    /// <summary>
    /// Runs a save in one transaction of db: committed and reported successful, or rolled back
    /// and reported failed with failMessage and the exception.
    /// </summary>
    internal static class SaveTransaction
    {
        internal static IResultData Run(Task db, Action save, string failMessage)
        {
            IResultData result = new ResultData();
            db.BeginTransaction();
            try
            {
                save();
                db.CommitTransaction();
                result.IsSuccess = true;
            }
            catch (Exception ex)
            {
                db.RollbackTransaction();
                result.IsSuccess = false;
                result.ExResult = ex;
                result.CustomData = failMessage;
            }
            return result;
        }
    }
}
