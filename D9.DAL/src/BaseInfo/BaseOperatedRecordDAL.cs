/*
 * Writes base-data operation records through UP_BD_WriteOperatedRecord. It also reads the newest
 * ID of a table as the largest value of a given column. Table and column names are checked against
 * NamePattern before they go into the SQL.
 */
namespace D9.DAL.BaseInfo {
    using System;
    using System.Data;
    using System.Text.RegularExpressions;
    using Galbenia.Task;
    using D9.Model.BaseInfo;

    /// <summary>
    /// 基本资料操作记录：新增、修改、删除、停用、启用基本资料（或其分类）后记下一笔，
    /// 以及新增后取新资料的 ID
    /// </summary>
    public class BaseOperatedRecordDAL : DALParent {

        /// <summary>
        /// Allows plain ASCII identifiers only. For example, BTypeID passes, while dbo.BD_Btype or
        /// a name containing a space or bracket fails.
        /// </summary>
        private static readonly Regex NamePattern = new Regex("^[A-Za-z_][A-Za-z0-9_]*$");

        public BaseOperatedRecordDAL(Task db)
            : base(db) {

        }

        /// <summary>
        /// 表 tableName 中列 columnName 的最大值，即刚新增的资料的 ID；表中没有行时为 0
        /// </summary>
        public int GetNewTypeID(string columnName, string tableName) {
            // Names cannot be parameters; only plain identifiers of the callers' tables pass.
            if (!NamePattern.IsMatch(columnName ?? string.Empty) || !NamePattern.IsMatch(tableName ?? string.Empty)) {
                throw new ArgumentException("表名或列名无效");
            }
            // The names are also wrapped in brackets.
            DataTable table = Db.ExecuteSQL(string.Format("SELECT MAX([{0}]) AS NewID FROM dbo.[{1}]", columnName, tableName));
            // On an empty table MAX returns NULL, which maps to 0.
            if (table == null || table.Rows.Count == 0 || table.Rows[0][0] == DBNull.Value) {
                return 0;
            }
            return Convert.ToInt32(table.Rows[0][0]);
        }

        /// <summary>
        /// 写操作记录（资料类型 B/P/K/E/D/A、资料 ID、是否分类、操作 New/Modify/Delete/Start/Stop）
        /// </summary>
        public void WriteOperatedRecord(BaseOperatedRecordModel model) {
            Db.AddParameter("@BaseType", model.BaseType);
            Db.AddParameter("@BaseInfoID", model.BaseInfoID);
            Db.AddParameter("@IfParentClass", model.IfParentClass);
            Db.AddParameter("@OperateType", model.OperateType);
            // The four values are added as parameters by name just before the call.
            Db.ExecuteProcedure("UP_BD_WriteOperatedRecord");
        }
    }
}
