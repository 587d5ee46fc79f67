// Stand-in for SQL Server: a command that records itself in CommandLog when run and answers
// with no rows (a plain SELECT's columns, nothing affected, a null scalar), or with the rows that a
// test put in place for it (StubAnswers; for a statement run without a result, as many rows affected
// and, for a procedure's return value, the first row's first column).
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;

namespace SqlServerStub
{
    public sealed class StubCommand : DbCommand
    {
        private readonly StubParameterCollection parameters = new StubParameterCollection();

        public override string CommandText { get; set; }
        public override int CommandTimeout { get; set; }
        public override CommandType CommandType { get; set; } = CommandType.Text;
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get; set; }
        protected override DbConnection DbConnection { get; set; }
        protected override DbTransaction DbTransaction { get; set; }

        protected override DbParameterCollection DbParameterCollection
        {
            get { return parameters; }
        }

        public override void Cancel()
        {
        }

        public override void Prepare()
        {
        }

        protected override DbParameter CreateDbParameter()
        {
            return new StubParameter();
        }

        public override int ExecuteNonQuery()
        {
            Record();
            DataTable[] results = StubAnswers.For(CommandText);
            bool answered = results != null && results.Length > 0 && results[0].Rows.Count > 0;
            foreach (DbParameter parameter in parameters.Cast<DbParameter>().Where(p => p.Direction == ParameterDirection.ReturnValue))
            {
                parameter.Value = answered ? results[0].Rows[0][0] : 0;
            }
            return answered ? results[0].Rows.Count : 0;
        }

        public override object ExecuteScalar()
        {
            Record();
            DataTable[] results = StubAnswers.For(CommandText);
            return results != null && results.Length > 0 && results[0].Rows.Count > 0 ? Selected(results[0]).Rows[0][0] : null;
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            Record();
            DataTable[] results = StubAnswers.For(CommandText);
            return results != null ? (DbDataReader)new DataTableReader(results.Select(Selected).ToArray()) : new StubDataReader(CommandType == CommandType.Text ? CommandText : null);
        }

        /// <summary>
        /// As a server answers, a plain SELECT's rows hold the columns of its select list, in its
        /// order (those that the rows hold); any other command's rows are answered whole.
        /// </summary>
        private DataTable Selected(DataTable rows)
        {
            string[] names = CommandType == CommandType.Text ? StubDataReader.SelectListNames(CommandText ?? string.Empty) : new string[0];
            names = names.Where(n => rows.Columns.Contains(n)).ToArray();
            return names.Length == 0 ? rows : new DataView(rows).ToTable(false, names);
        }

        private void Record()
        {
            CommandLog.Add(new RecordedCommand
            {
                ConnectionString = Connection == null ? null : Connection.ConnectionString,
                CommandText = CommandText,
                CommandType = CommandType,
                Parameters = parameters.Cast<DbParameter>()
                    .Select(p => new KeyValuePair<string, object>(p.ParameterName, p.Value))
                    .ToList()
            });
        }
    }

    public sealed class StubParameter : DbParameter
    {
        public override DbType DbType { get; set; } = DbType.String;
        public override ParameterDirection Direction { get; set; } = ParameterDirection.Input;
        public override bool IsNullable { get; set; }
        public override string ParameterName { get; set; }
        public override int Size { get; set; }
        public override string SourceColumn { get; set; }
        public override bool SourceColumnNullMapping { get; set; }
        public override object Value { get; set; }

        public override void ResetDbType()
        {
            DbType = DbType.String;
        }
    }
}
