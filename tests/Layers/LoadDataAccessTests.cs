/*
 * Checks how LoadDataAccess.GetConnection builds connection strings. An account database gets the
 * server and login of the D9 connection string with its own catalog. A name with its own
 * configured entry is matched without case. A full connection string passed as the name is
 * returned unchanged.
 */
using System.Data.SqlClient;
using D9.Common;
using Xunit;

namespace D9.Tests.Layers
{
    public class LoadDataAccessTests
    {
        [Fact]
        public void AccountDatabaseUsesTheServerOfTheD9ConnectionString()
        {
            var account = new SqlConnectionStringBuilder(LoadDataAccess.GetConnection("ZT000123"));

            Assert.Equal("ZT000123", account.InitialCatalog);
            Assert.Equal("127.0.0.1", account.DataSource);
            Assert.Equal("d9", account.UserID);
            Assert.Equal("D9Master", new SqlConnectionStringBuilder(LoadDataAccess.D9MasterConnectionString).InitialCatalog);
        }

        [Fact]
        public void DatabaseWithItsOwnConnectionStringIsFoundWithoutCase()
        {
            string log = LoadDataAccess.GetConnection("d9log");

            // "d9log" finds the D9Log entry despite the case, and the same string is what
            // LogConnectionString exposes.
            Assert.Equal("Data Source=127.0.0.1;Initial Catalog=D9Log;User ID=log;Password=log", log);
            Assert.Equal(log, LoadDataAccess.LogConnectionString);
        }

        [Fact]
        public void ConnectionStringPassedAsNameIsKept()
        {
            string session = "Data Source=127.0.0.1;Initial Catalog=ZT9;User ID=u;Password=p";

            Assert.Equal(session, LoadDataAccess.GetConnection(session));
        }
    }
}
