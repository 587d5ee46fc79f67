/*
 * Replaces the whole goods-suite table with a given list inside one transaction: every row is
 * deleted, then each item is upserted by code or by name. A static lock makes concurrent calls in
 * this process run one at a time, so two replacements cannot interleave their deletes and inserts.
 */
namespace D9.BLL.OSMgt
{
    using System;
    using System.Collections;
    using Galbenia.Logging;
    using Galbenia.Task;
    using Galbenia.Web.Script;

    /// <summary>
    /// 商品套装
    /// </summary>
    public class PtypeSuiteBLL
    {
        /// <summary>
        /// 插入
        /// </summary>
        /// <param name="list"></param>
        public void InsertGoodsSuite(ArrayList list)
        {
            // lockObj is static, so the lock covers every instance of this class.
            lock (lockObj)
            {
                using (var Db = new Task(SessionManager.ConnectionString))
                {
                    try
                    {
                        Db.BeginTransaction();
                        // Runs first in the same transaction, so after the commit the table holds
                        // only rows that came from the list.
                        Db.ExecuteNonQuerySQL(deleteSql);
                        for (var i = 0; i < list.Count; i++)
                        {
                            // Each item must be an IHashObject with xcode, name and remark
                            // entries; any other type makes the cast throw, which fails the whole
                            // replacement.
                            var item = (IHashObject) list[i];
                            Db.AddParameter("@SuiteCode", item["xcode"]);
                            Db.AddParameter("@SuiteName", item["name"]);
                            Db.AddParameter("@Remark", item["remark"]);
                            Db.ExecuteNonQuerySQL(insertSql);
                        }
                        Db.CommitTransaction();
                    }
                    catch (Exception ex)
                    {
                        // Errors are logged and rethrown, and the caller is told; the uncommitted
                        // delete and inserts roll back when Db is disposed, so the table stays as it was.
                        Log.Error(ex.Message);
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Even after the delete the upsert matters: an item whose code or name matches an earlier
        /// item in the same list updates that row instead of adding a second one. For example,
        /// items (A, Box) then (B, Box) insert A/Box and then change its code to B, leaving one row
        /// B/Box.
        /// </summary>
        private string insertSql = @"IF EXISTS (SELECT 1 FROM dbo.OS_GoodsSuite WHERE SuiteCode = @SuiteCode)
                                         UPDATE dbo.OS_GoodsSuite SET SuiteName = @SuiteName, Remark = @Remark WHERE SuiteCode = @SuiteCode
                                     ELSE IF EXISTS (SELECT 1 FROM dbo.OS_GoodsSuite WHERE SuiteName = @SuiteName)
                                         UPDATE dbo.OS_GoodsSuite SET SuiteCode = @SuiteCode, Remark = @Remark WHERE SuiteName = @SuiteName
                                     ELSE
                                         INSERT INTO dbo.OS_GoodsSuite(SuiteCode,SuiteName,Remark) VALUES (@SuiteCode,@SuiteName,@Remark)";

        private string deleteSql = @"DELETE FROM dbo.OS_GoodsSuite";
        private static object lockObj = new object();
    }
}
