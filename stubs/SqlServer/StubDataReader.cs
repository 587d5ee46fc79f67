// Stand-in for SQL Server: the reader of a stand-in command, with no result columns and no rows.
using System;
using System.Collections;
using System.Data;
using System.Data.Common;

namespace SqlServerStub
{
    public sealed class StubDataReader : DbDataReader
    {
        private bool closed;

        public override int Depth
        {
            get { return 0; }
        }

        public override int FieldCount
        {
            get { return 0; }
        }

        public override bool HasRows
        {
            get { return false; }
        }

        public override bool IsClosed
        {
            get { return closed; }
        }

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
            return null;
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

        public override bool GetBoolean(int ordinal) { throw new IndexOutOfRangeException(); }
        public override byte GetByte(int ordinal) { throw new IndexOutOfRangeException(); }
        public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length) { throw new IndexOutOfRangeException(); }
        public override char GetChar(int ordinal) { throw new IndexOutOfRangeException(); }
        public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length) { throw new IndexOutOfRangeException(); }
        public override string GetDataTypeName(int ordinal) { throw new IndexOutOfRangeException(); }
        public override DateTime GetDateTime(int ordinal) { throw new IndexOutOfRangeException(); }
        public override decimal GetDecimal(int ordinal) { throw new IndexOutOfRangeException(); }
        public override double GetDouble(int ordinal) { throw new IndexOutOfRangeException(); }
        public override Type GetFieldType(int ordinal) { throw new IndexOutOfRangeException(); }
        public override float GetFloat(int ordinal) { throw new IndexOutOfRangeException(); }
        public override Guid GetGuid(int ordinal) { throw new IndexOutOfRangeException(); }
        public override short GetInt16(int ordinal) { throw new IndexOutOfRangeException(); }
        public override int GetInt32(int ordinal) { throw new IndexOutOfRangeException(); }
        public override long GetInt64(int ordinal) { throw new IndexOutOfRangeException(); }
        public override string GetName(int ordinal) { throw new IndexOutOfRangeException(); }
        public override int GetOrdinal(string name) { throw new IndexOutOfRangeException(name); }
        public override string GetString(int ordinal) { throw new IndexOutOfRangeException(); }
        public override object GetValue(int ordinal) { throw new IndexOutOfRangeException(); }
        public override int GetValues(object[] values) { return 0; }
        public override bool IsDBNull(int ordinal) { throw new IndexOutOfRangeException(); }
    }
}
