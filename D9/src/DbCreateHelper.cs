/*
 * Builds a new SqlConnection from the master connection string; it is returned unopened, so the
 * caller opens and disposes it.
 */
using System.Data.SqlClient;
using D9.Common;
namespace D9
{
    public class DbCreateHelper
    {
        public static SqlConnection CreateD9MasterConnection()
        {
            return new SqlConnection(LoadDataAccess.D9MasterConnectionString);
        }
    }
}
