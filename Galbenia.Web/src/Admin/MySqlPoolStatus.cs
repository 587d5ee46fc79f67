/*
 * Renders an HTML page listing every connection pool the MySQL connector holds in this process,
 * reading the connector's private members by reflection. Initialize runs the base permission check
 * first. GetPoolsString then builds plain text, which is HTML-escaped and wrapped in a pre block.
 * For each pool it queries the server's character-set variables with the pool's raw connection
 * string, masks the credentials, and prints the pool's size fields. It then lists idle and in-use
 * drivers through Dump, which relies on the DumpValue helpers of PoolStatus. Per-driver command
 * details are added only for local requests.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;

using Galbenia.Web.Common;
using Galbenia.Web.Handlers;
using Galbenia.Web.Script;


using MySql.Data.MySqlClient;

namespace Galbenia.Web.Admin
{
    public class MySqlPoolStatus : PoolStatus
    {
        public override void Initialize()
        {
            // Must run first, because PoolStatus.Initialize performs the caller check, so the
            // check comes before any output is written.
            base.Initialize();

            Response.ContentType = "text/html";
            // Escaping is needed because connection strings and logged SQL can contain characters
            // such as < or &. The pre styles wrap long lines instead of widening the page.
            Response.Write("<pre style='word-wrap:break-word;word-break:break-all;white-space:pre-wrap;'>"+EncodeHtml(GetPoolsString())+"</pre>");
            End();
        }

        private static string EncodeHtml(string text)
        {
            if(string.IsNullOrEmpty(text)) return text;
            // The ampersand is replaced first. Doing it later would turn the &lt; produced here
            // into &amp;lt;. Null or empty input is returned unchanged.
            return text.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;")
                .Replace("\"", "&quot;").Replace("'", "&#39;");
        }

        private string GetPoolsString()
        {
            StringBuilder sb = new StringBuilder();

            // Get a the type for MySqlPoolManager
            Type poolManagerType = typeof(MySqlConnection).Assembly.GetType("MySql.Data.MySqlClient.MySqlPoolManager");
            // Reads the private static field pools as a Hashtable whose keys are connection
            // strings and whose values are pool objects. If no such field exists, InvokeMember
            // throws.
            Hashtable pools = (Hashtable)poolManagerType.InvokeMember("pools",
                BindingFlags.GetField | BindingFlags.NonPublic | BindingFlags.Static, null, null, null);
            // The first output line gives the pool count, followed by whether the request came
            // from the local machine.
            sb.Append(pools.Count).Append("个池，IsLocal:").AppendLine(Request.IsLocal.ToString());
            string connString;
            IHashObjectList dbVars;
            foreach (DictionaryEntry entry in pools)  // iterate through the pools
            {
                connString = entry.Key.ToString();
                // The variables are fetched with the unmasked string. Doing this after the masking
                // below would try to connect with a literal *** password.
                dbVars = GetDbVariables(connString);
                // Each pattern replaces from the key word up to the next semicolon, ignoring case.
                // For example, Server=h;Password=abc;User Id=u becomes Server=h;password=***;user
                // id=***.
                connString = Regex.Replace(connString, @"password[^;]*", "password=***", RegexOptions.IgnoreCase);
                connString = Regex.Replace(connString, @"user id[^;]*", "user id=***", RegexOptions.IgnoreCase);
                sb.AppendLine(connString);

                object pool = entry.Value ;
                // Any exception while reading these size fields is swallowed, so the rest of this
                // pool's output and all later pools still appear.
                try
                {
                    sb.Append("  (");
                    DumpValue(pool, "available", false, sb, true);
                    DumpValue(pool, "maxSize", false, sb, false);
                    DumpValue(pool, "minSize", false, sb, false);
                    DumpValue(pool, "beingCleared", false, sb, false);
                    sb.AppendLine(")");
                }
                catch (Exception)
                {}

                // Each collection gets a count line ending in the given label, then one line per
                // driver.
                this.Dump(pool, "idlePool", sb, "可用:");
                this.Dump(pool, "inUsePool", sb, "在用:");
                sb.AppendLine();
                // A null list means GetDbVariables caught an exception, so a fixed message line is
                // written instead.
                if(dbVars == null)
                {
                    sb.AppendLine("获取数据库字符集失败.");
                }
                else
                {
                    foreach(IHashObject dbVar in dbVars)
                    {
                        // Each row returned by SHOW VARIABLES has the columns Variable_name and
                        // Value.
                        sb.AppendFormat("{0}:{1}", dbVar["Variable_name"], dbVar["Value"]);
                        sb.AppendLine();
                    }
                }
                sb.AppendLine();
            }
            return sb.ToString();
        }

        /// <summary>
        /// Runs SHOW VARIABLES for the character_set_ variables over the given connection string.
        /// It returns the rows, or null when connecting or querying throws. In the LIKE pattern the
        /// escaped underscores match literal underscores, and % matches the rest of the name.
        /// </summary>
        private static IHashObjectList GetDbVariables(string connStr)
        {
            IHashObjectList result=null;
            try
            {
                using(DbHelper db = new DbHelper(connStr, false, false))
                {
                    db.IsLoggingSql = false;
                    result = db.Select(@"show variables like 'character\_set\_%';");
                }   
            }
            catch
            {}
            return result;
        }
        /// <param name="pool">Pool instance</param>
        /// <param name="memberName">The name of the Field of property to dump</param>
        private void Dump(object pool, string memberName, StringBuilder sb, string type)
        {
            // Reads the private instance field named memberName from the pool object, which must
            // be castable to ICollection.
            ICollection idlePool = (ICollection)pool.GetType().InvokeMember (memberName,
                BindingFlags.GetField | BindingFlags.NonPublic | BindingFlags.Instance, null, pool, null);
            // Enumeration runs under the collection's SyncRoot lock, so code locking the same
            // object cannot change it during the loop.
            lock(idlePool.SyncRoot)  // lock the pool
            {
                sb.Append(idlePool.Count).AppendLine(type);
                foreach (object driver in idlePool){  // iterate through the idle connections
                    sb.Append("  ");
                    DumpValue(driver, "ThreadID", true, sb, true);
                    DumpValue(driver, "IsOpen", true, sb, false);
                    // The driver's Connection property is cast to MySqlConnection to read its
                    // State and ConnectionTimeout.
                    MySqlConnection conn = (MySqlConnection)GetDriverProp(driver, "Connection", true);
                    DumpValue("ConnectionState", conn.State, sb, false);
                    DumpValue(driver, "creationTime", false, sb, false);
                    DumpValue(driver, "IsInActiveUse", true, sb, false);
                    DumpValue(driver, "HasWarnings", true, sb, false);
                    DumpValue(driver, "ServerStatus", true, sb, false);
                    DumpValue("ConnectionTimeout", conn.ConnectionTimeout, sb, false);
                    this.DumpMysqlConnectionInfo(driver, sb);
                    sb.AppendLine();
                }
            }
        }
        /// <summary>
        /// Appends the driver's recorded access time and command, found in
        /// SqlLogManager.MysqlConnectionInfos by the driver's hash code. Nothing is added for
        /// non-local requests or when the lookup yields null.
        /// </summary>
        private void DumpMysqlConnectionInfo(object driver, StringBuilder sb)
        {
            if(!this.Request.IsLocal) return;
            MysqlConnectionInfo info = (MysqlConnectionInfo)SqlLogManager.MysqlConnectionInfos[driver.GetHashCode()];
            if(info == null) return;
            
            DumpValue("AccessTime", info.AccessTime, sb, false);

            string cmdText = info.CommandText;
            if(!string.IsNullOrEmpty(cmdText))
            {
                // Line breaks become spaces so each driver stays on one output line.
                cmdText = cmdText.Replace('\r',' ').Replace('\n',' ');
            }

            string cmdParams = info.ParamsText;
            if(!string.IsNullOrEmpty(cmdParams))
            {
                // Parameters follow after a semicolon. With a null command text and parameters p,
                // the result is "; p".
                cmdText += "; " + cmdParams;
            }

            DumpValue("CommandText", cmdText, sb, false);
        }
    }
}
