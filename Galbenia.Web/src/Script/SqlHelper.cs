using System;
using System.Text;

namespace Galbenia.Web.Script
{
    /// <summary>
    /// 拼接 SQL 时使用的字段名过滤与语句生成；值一律通过参数（@字段名）传递。
    /// </summary>
    public static class SqlHelper
    {
        /// <summary>
        /// Keeps only letters, digits, "_" and "." of a field name, so a name taken from a request
        /// cannot carry SQL into the statement: "name; drop table x" gives "namedroptablex".
        /// </summary>
        public static string FilterField(string fieldName)
        {
            if (string.IsNullOrEmpty(fieldName))
                throw new ArgumentNullException("fieldName");
            StringBuilder sb = new StringBuilder(fieldName.Length);
            foreach (char c in fieldName)
            {
                if (char.IsLetterOrDigit(c) || c == '_' || c == '.')
                    sb.Append(c);
            }
            if (sb.Length == 0)
                throw new ArgumentException(string.Format("字段名“{0}”无效", fieldName), "fieldName");
            return sb.ToString();
        }

        /// <summary>
        /// insert into table (a,b) values (@a,@b)
        /// </summary>
        public static string BuildInsertSql(string tableName, string[] fieldNames)
        {
            if (fieldNames == null || fieldNames.Length == 0)
                throw new ArgumentException("没有要插入的字段", "fieldNames");
            StringBuilder names = new StringBuilder();
            StringBuilder values = new StringBuilder();
            foreach (string name in fieldNames)
            {
                string field = FilterField(name);
                if (names.Length > 0)
                {
                    names.Append(',');
                    values.Append(',');
                }
                names.Append(field);
                values.Append('@').Append(field);
            }
            return string.Format("insert into {0} ({1}) values ({2})", FilterField(tableName), names, values);
        }

        /// <summary>
        /// update table set b=@b where a=@a; a key field that is also in fieldNames is not set.
        /// </summary>
        public static string BuildUpdateSql(string tableName, string[] keyFieldNames, string[] fieldNames)
        {
            if (keyFieldNames == null || keyFieldNames.Length == 0)
                throw new ArgumentException("没有主键字段", "keyFieldNames");
            StringBuilder sets = new StringBuilder();
            foreach (string name in fieldNames)
            {
                if (Array.IndexOf(keyFieldNames, name) >= 0)
                    continue;
                string field = FilterField(name);
                if (sets.Length > 0)
                    sets.Append(',');
                sets.Append(field).Append("=@").Append(field);
            }
            if (sets.Length == 0)
                throw new ArgumentException("没有要更新的字段", "fieldNames");
            StringBuilder where = new StringBuilder();
            foreach (string name in keyFieldNames)
            {
                string field = FilterField(name);
                if (where.Length > 0)
                    where.Append(" and ");
                where.Append(field).Append("=@").Append(field);
            }
            return string.Format("update {0} set {1} where {2}", FilterField(tableName), sets, where);
        }
    }
}
