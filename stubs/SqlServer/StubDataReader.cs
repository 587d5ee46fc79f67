// Stand-in for SQL Server: the reader of a stand-in command, with no rows. As a server answers an
// empty result with its columns, a plain SELECT's result has the columns that its select list names
// (as text); any other command's result has none.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text.RegularExpressions;

namespace SqlServerStub
{
    public sealed class StubDataReader : DbDataReader
    {
        private bool closed;
        private readonly string[] columns;

        public StubDataReader(string commandText)
        {
            columns = SelectListNames(commandText ?? string.Empty);
        }

        /// <summary>
        /// The names of the first SELECT's list: an alias ("a AS b", "b = a", "a b") or the column
        /// itself ("t.[Name]"); none where the list holds a star or the text is no SELECT.
        /// </summary>
        internal static string[] SelectListNames(string sql)
        {
            // Names come from the command's text alone, not from a server's catalog, so they can
            // differ from what SQL Server returns; items that yield no name, and repeated names,
            // are dropped, where a server returns every column, nameless or repeated.
            Match select = Regex.Match(sql, @"^\s*select\s+(distinct\s+)?(top\s*(\(\s*\d+\s*\)|\d+)\s+)?", RegexOptions.IgnoreCase);
            if (!select.Success)
            {
                return new string[0];
            }
            var items = new List<string>();
            int depth = 0, start = select.Length;
            for (int i = start; i <= sql.Length; i++)
            {
                char c = i < sql.Length ? sql[i] : ',';
                if (c == '(') depth++;
                else if (c == ')') depth--;
                else if (c == '\'')
                {
                    i = sql.IndexOf('\'', i + 1);
                    if (i < 0) break;
                }
                bool end = i == sql.Length || (depth == 0 && Regex.IsMatch(sql.Substring(i), @"^\sfrom\s", RegexOptions.IgnoreCase));
                if (depth == 0 && (c == ',' || end))
                {
                    items.Add(sql.Substring(start, i - start).Trim());
                    start = i + 1;
                    if (end) break;
                }
            }
            var names = new List<string>();
            foreach (string item in items)
            {
                if (item.EndsWith("*"))
                {
                    return new string[0];
                }
                Match alias = Regex.Match(item, @"^(\[[^\]]+\]|\w+)\s*=(?!=)|(?:\s+as)?\s+(\[[^\]]+\]|\w+|'[^']+')$|(\[[^\]]+\]|\w+)$", RegexOptions.IgnoreCase);
                string name = alias.Groups[1].Success ? alias.Groups[1].Value : alias.Groups[2].Success ? alias.Groups[2].Value : alias.Groups[3].Value;
                name = name.Trim('[', ']', '\'');
                if (name.Length > 0 && !names.Contains(name, StringComparer.OrdinalIgnoreCase))
                {
                    names.Add(name);
                }
            }
            return names.ToArray();
        }

        public override int Depth
        {
            get { return 0; }
        }

        public override int FieldCount
        {
            get { return columns.Length; }
        }

        public override bool HasRows
        {
            get { return false; }
        }

        public override bool IsClosed
        {
            get { return closed; }
        }

        /// <summary>
        /// Always 0; SqlDataReader gives -1 after a SELECT.
        /// </summary>
        public override int RecordsAffected
        {
            get { return 0; }
        }

        public override object this[int ordinal]
        {
            get { throw new IndexOutOfRangeException(); }
        }

        public override object this[string name]
        {
            get { throw new IndexOutOfRangeException(name); }
        }

        public override void Close()
        {
            closed = true;
        }

        public override DataTable GetSchemaTable()
        {
            if (columns.Length == 0)
            {
                return null;
            }
            // Only ten of SqlDataReader's schema columns are filled, and every result column is
            // typed as a nullable string of size -1, whatever the select list holds.
            var schema = new DataTable("SchemaTable");
            schema.Columns.Add("ColumnName", typeof(string));
            schema.Columns.Add("ColumnOrdinal", typeof(int));
            schema.Columns.Add("ColumnSize", typeof(int));
            schema.Columns.Add("DataType", typeof(Type));
            schema.Columns.Add("AllowDBNull", typeof(bool));
            schema.Columns.Add("IsKey", typeof(bool));
            schema.Columns.Add("IsUnique", typeof(bool));
            schema.Columns.Add("IsAutoIncrement", typeof(bool));
            schema.Columns.Add("IsReadOnly", typeof(bool));
            schema.Columns.Add("BaseColumnName", typeof(string));
            for (int i = 0; i < columns.Length; i++)
            {
                schema.Rows.Add(columns[i], i, -1, typeof(string), true, false, false, false, false, columns[i]);
            }
            return schema;
        }

        public override bool NextResult()
        {
            return false;
        }

        public override bool Read()
        {
            return false;
        }

        public override IEnumerator GetEnumerator()
        {
            return new DbEnumerator(this);
        }

        /// <summary>
        /// Each typed getter throws IndexOutOfRangeException even for an ordinal in range;
        /// SqlDataReader throws InvalidOperationException when no row has been read.
        /// </summary>
        public override bool GetBoolean(int ordinal) { throw new IndexOutOfRangeException(); }
        public override byte GetByte(int ordinal) { throw new IndexOutOfRangeException(); }
        public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length) { throw new IndexOutOfRangeException(); }
        public override char GetChar(int ordinal) { throw new IndexOutOfRangeException(); }
        public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length) { throw new IndexOutOfRangeException(); }
        public override string GetDataTypeName(int ordinal) { return Name(ordinal) == null ? null : "nvarchar"; }
        public override DateTime GetDateTime(int ordinal) { throw new IndexOutOfRangeException(); }
        public override decimal GetDecimal(int ordinal) { throw new IndexOutOfRangeException(); }
        public override double GetDouble(int ordinal) { throw new IndexOutOfRangeException(); }
        public override Type GetFieldType(int ordinal) { return Name(ordinal) == null ? null : typeof(string); }
        public override float GetFloat(int ordinal) { throw new IndexOutOfRangeException(); }
        public override Guid GetGuid(int ordinal) { throw new IndexOutOfRangeException(); }
        public override short GetInt16(int ordinal) { throw new IndexOutOfRangeException(); }
        public override int GetInt32(int ordinal) { throw new IndexOutOfRangeException(); }
        public override long GetInt64(int ordinal) { throw new IndexOutOfRangeException(); }
        public override string GetName(int ordinal) { return Name(ordinal); }

        public override int GetOrdinal(string name)
        {
            int ordinal = Array.FindIndex(columns, c => string.Equals(c, name, StringComparison.OrdinalIgnoreCase));
            if (ordinal < 0)
            {
                throw new IndexOutOfRangeException(name);
            }
            return ordinal;
        }

        private string Name(int ordinal)
        {
            if (ordinal < 0 || ordinal >= columns.Length)
            {
                throw new IndexOutOfRangeException();
            }
            return columns[ordinal];
        }
        public override string GetString(int ordinal) { throw new IndexOutOfRangeException(); }
        public override object GetValue(int ordinal) { throw new IndexOutOfRangeException(); }
        public override int GetValues(object[] values) { return 0; }
        public override bool IsDBNull(int ordinal) { throw new IndexOutOfRangeException(); }
    }
}
