/*
 * Lists the column-level changes stored under one operation log entry. Initialize puts a caption
 * from BillTypeID and an OperationLogDetailSource into Context. That source reads
 * SS_OperationLogDetail rows for the given logid and filters out key-like and listed internal
 * columns. It then replaces each row's ColumnCaption with a caption looked up from its ColumnName
 * before the table is returned.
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
    public class OperationLogDetail : Page<HashObject>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["name"] = EnumDescription.GetFieldCaption((BillType)pageParams["BillTypeID"]);
            Context["logDataSource"] = new OperationLogDetailSource(pageParams);
        }

        [Serializable]
        public class OperationLogDetailSource : SpPagerDataSource
        {
            private DataTable table;

            public OperationLogDetailSource(IHashObject param)
                : base(SessionManager.ConnectionString)
            {
                param.CopyTo(queryParams);
                // Without a logid parameter the query runs with LogID 0.
                if (!queryParams.ContainsKey("logid"))
                {
                    queryParams["logid"] = 0;
                }

            }

            protected override DataTable DoQuery(DbHelper dbHelper, int first, int count)
            {
                
                dbHelper.FieldNameToLower = false;
                // ColumnName is selected a second time as ColumnCaption so the table has a
                // writable caption column for the loop below. Names ending in ID, NO or Code, plus
                // the six listed names, are excluded. ColumnType codes 0 to 4 become display text,
                // and any other code becomes an empty string.
                string sql = @" SELECT CreateUser,CreateTime,ColumnName,ColumnName as ColumnCaption,BusinessDetailID, 
CASE ColumnType WHEN 0 THEN '表头' WHEN 1 THEN '表体' WHEN 2 THEN '下表体' WHEN 3 THEN '多账户' WHEN 4 THEN '序列号' ELSE '' END AS ColumnType,
ColumnOldValue,ColumnNewValue FROM dbo.SS_OperationLogDetail
 WHERE LogID=@logid and ColumnName not like '%ID' and ColumnName not like '%NO' and ColumnName not like '%Code' and ColumnName not in ('IsAccounts','Convfactor','InPutPrice','IsInvoice','CurAPTotal','Creator')";
                
                table = dbHelper.ExecuteSQL(sql, queryParams);
                // Each caption is overwritten in place after the query has filled the table. If a
                // name has no caption, the row holds whatever GetFieldCaption returns for it.
                foreach (DataRow dr in table.Rows)
                {
                    dr["ColumnCaption"] = BillEnumDescription.GetFieldCaption(dr["ColumnName"]);
                }

                return table;
            }

            /// <summary>
            /// This report has no totals: it returns no summary and an item count of zero.
            /// </summary>
            protected override IHashObject DoSum(DbHelper dbHelper, out int itemCount)
            {
                itemCount = 0;
                return null;
            }
        }
    }
}
