// Stand-in for SQL Server: an ADO.NET provider factory, registered in a config file's
// system.data/DbProviderFactories under the invariant name "SqlServerStub" and named by a
// connection string's providerName. (The framework's own "System.Data.SqlClient" entry always
// wins over a config entry of that name, so the stand-in has a name of its own.) No server is
// reached: every command is recorded in CommandLog with its parameters and answers with no rows.
using System.Data.Common;

namespace SqlServerStub
{
    public sealed class SqlServerStubFactory : DbProviderFactory
    {
        // DbProviderFactories looks this field up by name.
        public static readonly SqlServerStubFactory Instance = new SqlServerStubFactory();

        public override DbConnection CreateConnection()
        {
            return new StubConnection();
        }

        public override DbCommand CreateCommand()
        {
            return new StubCommand();
        }

        public override DbParameter CreateParameter()
        {
            return new StubParameter();
        }

        public override DbDataAdapter CreateDataAdapter()
        {
            return new StubDataAdapter();
        }

        public override DbConnectionStringBuilder CreateConnectionStringBuilder()
        {
            return new DbConnectionStringBuilder();
        }
    }

    public sealed class StubDataAdapter : DbDataAdapter
    {
    }
}
