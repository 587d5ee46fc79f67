/*
 * Turns a set of column filters into a SQL WHERE fragment. DataFilter.ToString skips items whose
 * IsValid is false. It asks each remaining DataFilterItem for a parameterized expression through
 * GetSqlExpr, which registers its values on the given DbHelper, and joins the pieces as "(a) AND
 * (b)". DataFilterItem also offers SqlExpr, which builds the same kinds of conditions with the
 * values written into the text instead of parameters, plus an Expression type passed through as
 * is. Append is only stored and exposed here.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Galbenia.Web.Script
{
    /// <summary>
    /// 数据列过滤信息
    /// </summary>
    [Serializable]
    public sealed class DataFilter
    {
        private readonly DataFilterItem[] items;
        private readonly bool append;

        public DataFilter(DataFilterItem[] items, bool append)
        {
            this.items = items;
            this.append = append;
        }

        /// <summary>
        /// 过滤器数组
        /// </summary>
        public DataFilterItem[] Items
        {
            get { return items; }
        }

        /// <summary>
        /// 是否以附加方式应用到数据集
        /// </summary>
        public bool Append
        {
            get { return append; }
        }

        public string ToString(DbHelper db)
        {
            StringBuilder sb = new StringBuilder();
            // Each piece is wrapped in parentheses so an Equals item's "x=@x or x is null" stays
            // grouped under the AND. For field names that FilterField leaves unchanged, items A
            // (Equals, empty value) and B (Like) give "(A=@A or A is null) AND (B LIKE @B)".
            foreach (DataFilterItem item in items)
            {
                if (!item.IsValid) continue;
                string sqlExpr = item.GetSqlExpr(db);
                if (sb.Length > 0) sb.Append(" AND ");
                sb.AppendFormat("({0})", sqlExpr);
            }
            // Returns an empty string when no item is valid.
            return sb.ToString();
        }
    }

    /// <summary>
    /// 数据列过滤项信息
    /// </summary>
    [Serializable]
    public sealed class DataFilterItem
    {
        /// <summary>
        /// ctor
        /// </summary>
        public DataFilterItem(string dataField, string value, DataFilterType type, string value1, string value2)
        {
            this.dataField = dataField;
            this.value = value;
            this.type = type;
            this.value1 = value1;
            this.value2 = value2;
        }
        /// <summary>
        /// ctor
        /// </summary>
        public DataFilterItem(string dataField, string value, DataFilterType type, string value1, string value2, System.Collections.IList nullFieldList, System.Collections.IList notNullFieldList)
            : this(dataField, value, type, value1, value2)
        {
            this.nullFieldList = nullFieldList;
            this.notNullFieldList = notNullFieldList;
        }

        private readonly string dataField;
        private readonly System.Collections.IList nullFieldList;
        private readonly System.Collections.IList notNullFieldList;
        private string value;
        private DataFilterType type;
        private string value1;
        private string value2;

        /// <summary>
        /// 数据字段
        /// </summary>
        public string DataField
        {
            get { return dataField; }
        }
        /// <summary>
        /// 空值字段列表
        /// </summary>
        public System.Collections.IList NullFieldList
        {
            get { return nullFieldList; }
        }
        /// <summary>
        /// 非空值字段列表
        /// </summary>
        public System.Collections.IList NotNullFieldList
        {
            get { return notNullFieldList; }
        }

        /// <summary>
        /// 值
        /// </summary>
        public string Value
        {
            get { return value; }
            set { this.value = value; }
        }

        internal bool IsValid
        {
            get
            {
                // Range needs at least one bound. Equals is always valid, because an empty value
                // becomes a match on empty or null. Like and every other type need a non-empty
                // Value.
                return type == DataFilterType.Range
                    ? !(string.IsNullOrEmpty(value1) && string.IsNullOrEmpty(value2))
                    : type == DataFilterType.Equals || !string.IsNullOrEmpty(value);
            }
        }

        internal string GetSqlExpr(DbHelper db)
        {
            // Parameter names are derived from the filtered field name, so two items on the same
            // field in one DataFilter ask the DbHelper for the same parameter name.
            string dataField = SqlHelper.FilterField(this.dataField);
            switch (type)
            {
                case DataFilterType.Like:
                    db.AddLikeParameter(dataField, value);
                    return string.Format("{0} LIKE @{0}", dataField);

                case DataFilterType.Range:
                    bool noValue1 = string.IsNullOrEmpty(this.value1);
                    bool noValue2 = string.IsNullOrEmpty(this.value2);
                    // For a field "Price" the bounds go to parameters "Price_1" and "Price_2";
                    // with only Value2 = "100" the result is "Price<=@Price_2".
                    string p1 = string.Format("{0}_1", dataField);
                    string p2 = string.Format("{0}_2", dataField);
                    if (!(noValue1 || noValue2))
                    {
                        db.AddParameter(p1, this.value1);
                        db.AddParameter(p2, this.value2);
                        return string.Format("{0}>=@{1} AND {0}<=@{2}", dataField, p1, p2);
                    }
                    else if (!noValue1)
                    {
                        db.AddParameter(p1, this.value1);
                        return string.Format("{0}>=@{1}", dataField, p1);
                    }
                    else
                    {
                        db.AddParameter(p2, this.value2);
                        return string.Format("{0}<=@{1}", dataField, p2);
                    }
                case DataFilterType.Equals:
                    db.AddParameter(dataField, this.value);
                    string sql = string.Format("{0}=@{0}", dataField);
                    // An empty value still adds the parameter and widens the match to NULL, e.g.
                    // "Status=@Status or Status is null".
                    if(string.IsNullOrEmpty(value))
                        sql += string.Format(" or {0} is null", dataField);
                    return sql;
                // Expression is handled only by SqlExpr; here it falls to this throw.
                default: throw new ArgumentOutOfRangeException("type", type, "类型错");
            }
        }

        internal string SqlExpr
        {
            get
            {
                // The field name is wrapped in square brackets and values are inlined as literals,
                // e.g. Equals with value "it's" on Note gives "[Note]='it''s'".
                string fldSqlExpr = '[' + dataField + ']';
                switch (type)
                {
                    case DataFilterType.Like:
                        // ReplaceValue escapes the value for the LIKE pattern, and % on both sides
                        // makes it match anywhere: "50%" on Comment becomes "[Comment] LIKE
                        // '%50[%]%'".
                        return string.Format("{0} LIKE '%{1}%'", fldSqlExpr, ReplaceValue(value));

                    case DataFilterType.Range:
                        bool noValue1 = string.IsNullOrEmpty(this.value1);
                        bool noValue2 = string.IsNullOrEmpty(this.value2);
                        if (!(noValue1 || noValue2)) return string.Format("{0}>={1} AND {0}<={2}", fldSqlExpr, FormatValue(this.value1), FormatValue(this.value2));
                        if (!noValue1) return string.Format("{0}>={1}", fldSqlExpr, FormatValue(this.value1));
                        return string.Format("{0}<={1}", fldSqlExpr, FormatValue(this.value2));

                    case DataFilterType.Equals:
                        string sql = string.Format("{0}='{1}'", fldSqlExpr, (value ?? string.Empty).Replace("'", "''"));
                        if (string.IsNullOrEmpty(value))
                            sql += string.Format(" or {0} is null", fldSqlExpr);
                        return sql;
                    case DataFilterType.Expression:
                        // The value is returned unchanged as the whole condition.
                        return value;
                    default: throw new ArgumentOutOfRangeException("type", type, "类型错");
                }
            }
        }

        private object ReplaceValue(string value)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in value)
            {
                // Each of % * [ ] is wrapped in brackets so the LIKE pattern treats it as a
                // literal character, and a single quote is doubled to stay inside the string
                // literal.
                if ('%' == c || '*' == c || '[' == c || ']' == c) sb.Append('[').Append(c).Append(']');
                else if ('\'' == c) sb.Append("''");
                else sb.Append(c);
            }
            return sb.ToString();
        }

        private static string FormatValue(string value)
        {
            decimal decimalValue;
            // Values that parse as decimal under the current culture are emitted unquoted, so
            // "12.5" stays 12.5; anything else is quoted with inner quotes doubled, so "abc"
            // becomes 'abc'.
            if (decimal.TryParse(value, out decimalValue)) return value;
            return "'" + (value ?? string.Empty).Replace("'", "''") + "'";
        }

        /// <summary>
        /// 过滤类型
        /// </summary>
        public DataFilterType Type
        {
            get { return type; }
            set { type = value; }
        }
        /// <summary>
        /// 值1
        /// </summary>
        public string Value1
        {
            get { return value1; }
            set { value1 = value; }
        }
        /// <summary>
        /// 值2
        /// </summary>
        public string Value2
        {
            get { return value2; }
            set { value2 = value; }
        }
    }
}
