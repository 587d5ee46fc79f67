/*
 * Base page for the pool status views. Initialize rejects callers that are neither local nor
 * listed in whiteIP.txt. The DumpValue helpers read members of connector objects by reflection and
 * append them as name=value pairs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;

using Galbenia.Web.Common;
using Galbenia.Web.Handlers;
using Galbenia.Web.Script;


using MySql.Data.MySqlClient;

namespace Galbenia.Web.Admin
{
    public class PoolStatus : BinaryContent
    {
        public override void Initialize()
        {
            base.Initialize();
            CheckPermissions();
        }

        #region DumpValue
        internal void DumpValue(object driver, string memberName, bool isProp, StringBuilder sb, bool isFirst)
        {
            object value = GetDriverProp(driver, memberName, isProp);
            DumpValue(memberName, value, sb, isFirst);
        }

        internal void DumpValue(string memberName, object value, StringBuilder sb, bool isFirst)
        {
            // Every pair except the first is preceded by ", ", giving for example available=3,
            // maxSize=100.
            if (!isFirst) sb.Append(", ");
            sb.Append(memberName).Append('=').Append(value);
        }

        internal object GetDriverProp(object driver, string memberName, bool isProp)
        {
            // Searches public and non-public instance members, and isProp chooses property or
            // field lookup. InvokeMember throws when no matching member exists.
            return driver.GetType().InvokeMember(memberName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | (isProp ? BindingFlags.GetProperty : BindingFlags.GetField), null, driver, null);
        }
        #endregion

        private void CheckPermissions()
        {
            // Local requests are accepted without reading the whitelist file.
            if(!Request.IsLocal && !CheckIP())
            {
                ResourceHandler.ThrowUnknownResource(Context.PageInfo.ScriptPath);
            }
        }
        private bool CheckIP()
        {
            string file = Path.Combine(Cuid.DataPath, "whiteIP.txt");
            if(!File.Exists(file)) return false;
            // The file is treated as one comma-separated list with only space characters removed,
            // so "a, b" yields a and b. A match needs exact string equality with WebUtils.GetIP().
            string[] ips = File.ReadAllText(file).Replace(" ", "").Split(',');
            string ip = WebUtils.GetIP();
            IList<string> li = new List<string>(ips);
            return li.Contains(ip);
        }
    }
}
