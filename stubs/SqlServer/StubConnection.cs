// Stand-in for SQL Server: a connection that opens without a server.
using System.Data;
using System.Data.Common;

namespace SqlServerStub
{
    public sealed class StubConnection : DbConnection
    {
        private ConnectionState state = ConnectionState.Closed;
        private string database = string.Empty;

        public override string ConnectionString { get; set; }

        public override string Database
        {
            get
            {
                if (!string.IsNullOrEmpty(database))
                {
                    return database;
                }
                var builder = new DbConnectionStringBuilder { ConnectionString = ConnectionString ?? string.Empty };
                object name;
                if (builder.TryGetValue("Initial Catalog", out name) || builder.TryGetValue("Database", out name))
                {
                    return name.ToString();
                }
                return string.Empty;
            }
        }

        public override string DataSource
        {
            // A fixed value; SqlConnection gives the server named in the connection string's Data
            // Source.
            get { return "stand-in"; }
        }

        public override string ServerVersion
        {
            get { return "stand-in"; }
        }

        public override ConnectionState State
        {
            get { return state; }
        }

        /// <summary>
        /// Stores the name with no check; SqlConnection throws when the connection is not open.
        /// </summary>
        public override void ChangeDatabase(string databaseName)
        {
            database = databaseName;
        }

        /// <summary>
        /// No server is reached, so opening never fails here as SqlConnection can.
        /// </summary>
        public override void Open()
        {
            state = ConnectionState.Open;
        }

        public override void Close()
        {
            state = ConnectionState.Closed;
        }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            return new StubTransaction(this, isolationLevel);
        }

        protected override DbCommand CreateDbCommand()
        {
            return new StubCommand { Connection = this };
        }
    }

    public sealed class StubTransaction : DbTransaction
    {
        private readonly StubConnection connection;
        private readonly IsolationLevel isolationLevel;

        public StubTransaction(StubConnection connection, IsolationLevel isolationLevel)
        {
            this.connection = connection;
            this.isolationLevel = isolationLevel;
        }

        public override IsolationLevel IsolationLevel
        {
            get { return isolationLevel; }
        }

        protected override DbConnection DbConnection
        {
            get { return connection; }
        }

        public override void Commit()
        {
        }

        public override void Rollback()
        {
        }
    }
}
