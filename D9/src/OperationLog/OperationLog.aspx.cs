/*
 * Shows the operation log entries recorded for one bill. Initialize puts two things into Context:
 * a caption looked up from the BillTypeID page parameter, and an OperationLogSource. That source
 * copies the page parameters and selects the SS_OperationLog rows whose business type and index
 * match BillTypeID and BillNo.
 */
using System;
using System.Collections.Generic;
using Galbenia.Web.Script;

using D9.BLL;
using System.Data;
using Galbenia.Task;
using D9.Interface.Model;
using D9.Model.Bill;
using D9.Model;

namespace D9.OperationLog
{
    public class OperationLog : Page<HashObject>
    {
        public override void Initialize()
        {
            base.Initialize();
            // This cast reads pageParams directly, so the defaults that OperationLogSource's
            // constructor adds do not apply to it.
            Context["name"] = EnumDescription.GetFieldCaption((BillType)pageParams["BillTypeID"]);
            Context["logDataSource"] = new OperationLogSource(pageParams);
        }

        [Serializable]
        public class OperationLogSource : SpPagerDataSource
        {
            private DataTable table;

            public OperationLogSource(IHashObject param)
                : base(SessionManager.ConnectionString)
            {
                // Both keys get defaults so that @BillTypeID and @BillNo are always bound. With
                // the default BillNo of 0, only rows whose BusinessIndexID is 0 match.
                param.CopyTo(queryParams);
                if (!queryParams.ContainsKey("BillTypeID"))
                {
                    queryParams["BillTypeID"] = "";
                }
                if (!queryParams.ContainsKey("BillNo"))
                {
                    queryParams["BillNo"] = 0;
                }

            }

            protected override DataTable DoQuery(DbHelper dbHelper, int first, int count)
            {

                // Turning off lowercasing keeps the column names and aliases (logid, OperationType
                // and so on) with the casing written in the SQL.
                dbHelper.FieldNameToLower = false;
                // The CASE turns OperationType codes 0, 1 and 2 into display text and any other
                // code into an empty string. first and count are not used in the SQL, so every
                // matching row is returned.
                string sql = @" SELECT id as logid,BusinessName,BusinessTypeID, 
 CASE OperationType WHEN 0 THEN '新增' WHEN 1 THEN '修改' WHEN 2 THEN '过账' ELSE '' END AS OperationType,
 CreateUser,CreateTime,BillCode,BillDate,BillState FROM dbo.SS_OperationLog WHERE BusinessTypeID=@BillTypeID and BusinessIndexID=@BillNo";

                table = dbHelper.ExecuteSQL(sql, queryParams);
                return table;
            }

            /// <summary>
            /// No summary row is produced, and the item count is reported as zero.
            /// </summary>
            protected override IHashObject DoSum(DbHelper dbHelper, out int itemCount)
            {
                itemCount = 0;
                return null;
            }
        }
    }
}
