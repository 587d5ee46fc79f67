/*
 * Installer page that prepares the D9Master database on the local SQL Server. CreateZT uses
 * CheckDB to report success only when D9Master does not yet exist. createDB then creates the
 * database files and calls createTable, which reconnects with Windows authentication to add two
 * tables. The conn, cmd and sql fields are shared, and createTable reuses the connection object
 * that createDB opened, so it must run after it.
 */
using System;
using System.Linq;
using System.Data.SqlClient;
using Galbenia.Web.Script;
using D9.Interface.Model;

namespace D9.install
{
    public class Index : Galbenia.Web.Script.Page
    {
        private const string DB_NAME = "D9Master";
        private SqlConnection conn;
        private SqlCommand cmd;
        private string sql;
        #region Header
        /// <summary>
        /// The page starts with the action button enabled, the confirm part hidden and the login
        /// part shown.
        /// </summary>
        public override void Initialize()
        {
            Context["btnenable"] = true;
            Context["confirmvisible"] = false;
            Context["loginvisible"] = true;
            base.Initialize();
        }
        //检测是否已经创建数据库
        [Galbenia.Web.Ajax.WebMethod]
        public ResultData CreateZT(string loguser, string password)
        {
            ResultData resultdata = new ResultData();
            // CheckDB yields 1 when D9Master exists and 0 otherwise, so success here means the
            // database still needs to be created; an existing database gives ErrorCode -1.
            if (CheckDB(loguser, password) == 0)
            {
                resultdata.IsSuccess = true;
                return resultdata;
            }
            else
            {
                resultdata.ErrorCode = -1;
                resultdata.IsSuccess = false;
                return resultdata;
            }

        }
        /// <summary>
        /// 检测数据库是否已经创建
        /// </summary>
        /// <param name="loguser"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        private int CheckDB(string loguser, string password)
        {
            ResultData resultdata = new ResultData();
            // Uses a SQL login against localhost with an empty Initial Catalog, so the login's
            // default database applies; the query below names master explicitly.
            string ConnectionString = @"Data Source=localhost; Initial Catalog=; User ID=" + loguser + ";Password=" + password + "";
            conn = new SqlConnection(ConnectionString);
            if (conn.State != System.Data.ConnectionState.Open)
            {
                conn.Open();
            }
            string sql = "select 1 from master.sys.databases where name='" + DB_NAME + "'";
            cmd = new SqlCommand(sql, conn);
            // ExecuteScalar returns null when no row matches, which maps to 0, while a match
            // returns the literal 1.
            object o = cmd.ExecuteScalar();
            if (o != null)
            {
                return int.Parse(o.ToString());
            }
            else
            {
                return 0;
            }
        }
        /// <summary>
        /// Windows-authentication connection to D9Master, used by createTable once the database
        /// exists; the SQL login is not used for it.
        /// </summary>
        private string ConnectionString = "Integrated Security=SSPI;" +
                 "Initial Catalog=D9Master;Data Source=localhost;";
        //创建数据库
        [Galbenia.Web.Ajax.WebMethod]
        public ResultData createDB(string loguser, string password)
        {
            ResultData resultdata = new ResultData();
            // File.Exists is false for a directory, so CreateDirectory runs on each call, and it
            // does nothing when the folder already exists.
            string pathname = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"..\D9MasterDataBase ");
            if (!System.IO.File.Exists(pathname))
            {
                System.IO.Directory.CreateDirectory(pathname);
            }
            string ConnectionString = @"Data Source=localhost; Initial Catalog=; User ID=" + loguser + ";Password=" + password + "";
            conn = new SqlConnection(ConnectionString);
            if (conn.State != System.Data.ConnectionState.Open)
            {
                conn.Open();
            }
            // The data file starts at 3 MB, is capped at 5 MB and grows by 10%. The log starts at
            // 3 MB, is capped at 20 MB and grows by 1 MB.
            string sql = "CREATE DATABASE " + DB_NAME + " ON PRIMARY(name=test_data,filename = '" + pathname + "D9Master.mdf', size=3,maxsize=5,filegrowth=10%)log on(name=mydbb_log,filename='" + pathname + "D9Master_log.ldf',size=3,maxsize=20,filegrowth=1)";
            cmd = new SqlCommand(sql, conn);
            try
            {
                cmd.ExecuteNonQuery();
                // Runs only after CREATE DATABASE has succeeded.
                createTable();
                resultdata.ErrorCode = 0;
                resultdata.IsSuccess = true;
            }
            catch (SqlException ex)
            {
                resultdata.ErrorCode = -1;
                resultdata.IsSuccess = false;
                resultdata.ExResult = ex;
            }
            finally
            {
                if (conn.State == System.Data.ConnectionState.Open)
                {
                    conn.Close();
                }
            }
            return resultdata; ;
        }
        //创建主库里面的表  
        private ResultData createTable()
        {
            ResultData resultdata = new ResultData();
            // ConnectionString can only be changed on a closed connection, so the open master
            // connection from createDB is closed first.
            if (conn.State == System.Data.ConnectionState.Open)
            {
                conn.Close();
            }
            conn.ConnectionString = ConnectionString;
            conn.Open();
            // Both CREATE TABLE statements are concatenated into one batch and run together by
            // ExecuteNonQuery.
            sql = "CREATE TABLE ServersRegist(ServerID  int not null,DoMainName [varchar](200) NOT NULL DEFAULT '',  AppID   [varchar](100) NOT NULL ,  ServerKey [varchar](200),  Lasttime  datetime,    encrykey  [varchar] (2000),linsencekey  [varchar] (2000),version [varchar] (200))";
            sql +="CREATE TABLE Customer (CustomerID int  NOT NULL , ServerKey int,AppID int,CompanyName varchar(256), Contacts varchar(100),TEL varchar(100),DBName varchar(256),UserNum int,CreatDate datetime,ExpiringDate datetime, Area varchar(256),Industry varchar(256),Comment varchar(256),IsDelete int DEFAULT 0,Customerkey [varchar](200) )";
            cmd = new SqlCommand(sql, conn);
            try
            {
                cmd.ExecuteNonQuery();
                cmd = new SqlCommand(sql, conn);
                cmd.ExecuteNonQuery();

            }
            catch (SqlException ex)
            {
                // ErrorCode -2 marks a table-creation failure, distinct from -1 for the database
                // step.
                resultdata.ErrorCode = -2;
                resultdata.IsSuccess = false;
                resultdata.ExResult = ex;
            }
            finally
            {
                if (conn.State == System.Data.ConnectionState.Open)
                {
                    conn.Close();
                    conn.Dispose();
                    resultdata.ErrorCode = 0;
                    resultdata.IsSuccess = true;
                }
            }
            return resultdata;
        }
        #endregion

    }//class
}
