/*
 * Reads and saves barcode rule settings, which live in two places: header values are name/value
 * rows in OT_OtherConfig with ConfigBelong 3, and rule lines are rows of SS_BarcodeRule.
 * QueryBarcodeRuleSet fills the caller's hash object from the config rows and returns the rule
 * lines. SaveBarcodeRuleSet replaces every rule line and updates one config value inside a single
 * transaction. It refreshes the file cache built by CreateCache only when that transaction
 * committed.
 */
using System;
using System.Linq;
using System.Text;
using Galbenia.Task;
using System.Data;
using Galbenia.Web.Script;
using D9.Interface.Model;
using D9.Model.SysSet;
using D9.Cache;
namespace D9.DAL.SysSet
{
    public class BarcodeRuleDAL : DALParent
    {
        private string queryMainSql = @"SELECT ConfigName, ConfigValue FROM dbo.OT_OtherConfig WHERE ConfigBelong = 3";

        private string querySql = @"SELECT ID, SeqStart, SeqEnd, FieldID FROM dbo.SS_BarcodeRule";

        private string updateSql = @" UPDATE dbo.OT_OtherConfig SET ConfigValue = @ConfigValue WHERE ConfigID = @ConfigID AND ConfigBelong = 3";

        private string deleteSql = @" DELETE FROM dbo.SS_BarcodeRule";

        private string insertSql = @" INSERT INTO dbo.SS_BarcodeRule(ID, SeqStart, SeqEnd, FieldID) VALUES ";

        public BarcodeRuleDAL(string connectionString,string cacheName)
            : base(connectionString, cacheName)
        {
        }

        /// <summary>
        /// Each config row becomes one entry keyed by ConfigName, so a duplicate name keeps the
        /// last row read. MainData is filled in place, and the rule rows come back from a second
        /// query on the same task.
        /// </summary>
        public IHashObjectList QueryBarcodeRuleSet(ref IHashObject MainData)
        {
            using (Task task = new Task(this.ConnString))
            {
                foreach (DataRow dr in task.ExecuteSQL(this.queryMainSql).Rows)
                {
                    MainData[dr["ConfigName"].ToString()] = dr["ConfigValue"];
                }

                return task.Select(this.querySql);
            }
        }

        public bool SaveBarcodeRuleSet(BarcodeRuleData data)
        {
            bool isSuccess = false;

            using (var task = new Task(this.ConnString))
            {
                // Db is pointed at this task so that the transaction calls below run on the
                // connection opened here.
                this.Db = task;
                StringBuilder strRules = new StringBuilder();
                foreach (var item in data.RuleData)
                {
                    // A missing SeqEnd is written as the SQL literal NULL; for example ID 1,
                    // SeqStart 3, no SeqEnd and FieldID 5 gives (1,3,NULL,5).
                    object tmpValue = "NULL";
                    if (item.SeqEnd.HasValue)
                    {
                        tmpValue = item.SeqEnd;
                    }

                    // The comma prefix depends on whether anything was appended yet, so only the
                    // first tuple has none; two items give " (…) , (…)".
                    strRules.AppendFormat(" {0} ({1},{2},{3},{4})", strRules.Length > 0 ? "," : "", item.ID, item.SeqStart, tmpValue, item.FieldID);
                }

                string insertRulesSql = this.insertSql;
                if (data.RuleData.Count > 0)
                {
                    // This builds a local statement, so the field keeps only the INSERT prefix
                    // for later saves on the same instance.
                    insertRulesSql = string.Format("{0}{1}", this.insertSql, strRules);
                }

                // The delete, the insert and the config update share one transaction: an exception
                // in any of them rolls all back and leaves isSuccess false.
                this.Db.BeginTransaction();
                try
                {
                    // Every existing rule row is removed first, so the saved list fully replaces
                    // the table; an empty list leaves the table empty.
                    this.Db.ExecuteNonQuerySQL(this.deleteSql);

                    if (data.RuleData.Count > 0)
                    {
                        this.Db.ExecuteNonQuerySQL(insertRulesSql);
                    }

                    // IDCode is written to the config row with ConfigID 2 under ConfigBelong 3.
                    this.Db.AddParameter("@ConfigValue", data.IDCode);
                    this.Db.AddParameter("@ConfigID", 2);
                    this.Db.ExecuteNonQuerySQL(this.updateSql);

                    if (this.Db.HasBegunTransaction) { this.Db.CommitTransaction(); }
                    isSuccess = true;
                }
                catch (Exception)
                {
                    if (this.Db.HasBegunTransaction) { this.Db.RollbackTransaction(); }
                }
                finally
                {
                    // The cache is cleared and reloaded with the saved data only after a commit; a
                    // failed save leaves the cached copy as it was.
                    if (isSuccess)
                    {
                        CacheHelper.InvalidData();
                        CacheHelper.SetData(data);
                    }
                }
            }

            return isSuccess;
        }

        /// <summary>
        /// The cache is file based, named by the keys ss_bRule and set, and uses the profile held
        /// by the base class.
        /// </summary>
        protected override IDataCache CreateCache()
        {
            return CacheManager.CreateCache(CacheType.File, CacheProfile, "ss_bRule", "set");
        }
    }
}
