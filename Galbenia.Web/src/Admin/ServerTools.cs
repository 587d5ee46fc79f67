/*
 * An admin diagnostics page. On Initialize it gathers server facts into Context: Cuid settings
 * with any IPv4 address masked, encodings, database and logging settings, the log queue length,
 * the session-state mode, the assembly's file time and version, runtime details, and hash values
 * for the current request. Most values go into one hash object, which is stored as
 * "serverSettings" only after every helper has filled it. Two web methods return Cuid details,
 * either for a newly generated value or for a value parsed from a decimal string.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Web.UI;
using Galbenia.Common;
using Galbenia.Web.Common;
using Galbenia.Web.Ajax;

namespace Galbenia.Web.Admin
{
    /// <summary>
    /// 服务端工具
    /// </summary>
    public class ServerTools:Galbenia.Web.Script.Page
    {
        public override void Initialize()
        {
            base.Initialize();
            System.Text.RegularExpressions.Regex reg = new System.Text.RegularExpressions.Regex(@"((?:(?:25[0-5]|2[0-4]\d|((1\d{2})|([1-9]?\d)))\.){3}(?:25[0-5]|2[0-4]\d|((1\d{2})|([1-9]?\d))))");
            Context["SiteId"] = reg.Replace(Script.Cuid.SiteId , "*.*.*.*");
            Context["Hi"] = Script.Cuid.Hi;
            Context["Info"] = reg.Replace(Script.Cuid.Info, "*.*.*.*");
            // Only two labels are possible: Custom maps to "CuidHiMode.Custom" and every other
            // mode maps to "CuidHiMode.Galbenia".
            Context["HiMode"] = Script.Cuid.HiMode == Script.CuidHiMode.Custom ? "CuidHiMode.Custom" : "CuidHiMode.Galbenia";

            // Entries are added in order. The hash is published to Context at the end, after
            // AddSessionState and TestHash have added their keys.
            Script.IHashObject data = new Script.HashObject();
            BindVersionDate(data);            
            data["defaultEncodingName"] = Configuration.GalbeniaWebSection.ApplicationSettings.DefaultEncodingName; 
            data["globalization"] = string.Format("RequestEncoding={0},ResponseEncoding={0}", Request.ContentEncoding.EncodingName, Context.Response.ContentEncoding.EncodingName);            
            data["DbHelper.ConnectionCharset"] = string.Format("{0};", Galbenia.Configuration.AppSettings.GetString("DbHelper.ConnectionCharset"));            
            data["enableDebugJs"] = Configuration.GalbeniaWebSection.ApplicationSettings.EnableDebugJs;
            // HasISqlLogFilter is true once a filter has been set on SqlLogManager.FilterProvider,
            // either through its setter or through RegisterLogFilter.
            data["LogMoudle"] = string.Format("LogEnabled={0},LogModuleStarted={1},LogDbEnabled={2},HasISqlLogFilter={3}", LogQueue.LogEnabled,LogQueue.LogModuleStarted,LogQueue.LogDbEnabled, SqlLogManager.FilterProvider!=null);
            data["LogSave"] = string.Format("LogSql={0}, LogWeblog={1}, LogTransaction={2}, GalbeniaLogToDB={3}, SaveResourceLog={4}, SaveSqlStack={5}, SaveDebugSql={6},SaveClientLog={7}",
                Galbenia.Configuration.AppSettings.GetBool("LogModule.LogSql"),
                Galbenia.Configuration.AppSettings.GetBool("LogModule.LogWeblog"),
                Galbenia.Configuration.AppSettings.GetBool("LogModule.LogTransaction"),
                Galbenia.Configuration.AppSettings.GetBool("LogModule.GalbeniaLogToDB"),
                Galbenia.Configuration.AppSettings.GetBool("LogModule.SaveResourceLog"),
                Galbenia.Configuration.AppSettings.GetBool("LogModule.SaveSqlStack"),
                Galbenia.Configuration.AppSettings.GetBool("LogModule.SaveDebugSql"), Galbenia.Configuration.AppSettings.GetBool("LogModule.SaveClientLog"));
            // The number of items waiting in the log queue when the page is built.
            data["QueueCount"] = LogQueue.Queue.Count;
            data["LogManagerType"] = string.Format("{0}", Galbenia.Configuration.AppSettings.GetString("LogModule.LogManagerType"));          
            data["WebLogManagerType"] = string.Format("{0}", Galbenia.Configuration.AppSettings.GetString("LogModule.WebLogManagerType"));
            data["BatchInsertCount"] = string.Format("{0}", Galbenia.Configuration.AppSettings.GetInt("LogModule.BatchInsertCount"));
            data["UsageTracking"] = string.Format("{0}",Galbenia.Configuration.AppSettings.GetBool("DbHelper.UsageTracking"));
            data["ConfigStoreProviderType"] = string.Format("{0}", Galbenia.Configuration.AppSettings.GetString("Galbenia.ConfigStoreProviderType"));
            data["LogSqlElapsedThreshold"]=Galbenia.Configuration.AppSettings.GetInt("LogModule.LogSqlElapsedThreshold");                        
            AddSessionState(data);
            TestHash(data);
            Context["serverSettings"] = data;
        }

        private void AddSessionState(Script.IHashObject data)
        {
            // Reads the sessionState section from the application configuration. The text "null"
            // is stored when the section is absent.
            System.Web.Configuration.SessionStateSection ss = (System.Web.Configuration.SessionStateSection)System.Configuration.ConfigurationManager.GetSection("system.web/sessionState");
            string stateConfig="null";
            if (ss != null)
            {
                stateConfig = string.Format("Mode={0},CustomProvider={1}", ss.Mode, ss.CustomProvider);
            }
            data["SessionState"] = stateConfig;
        }

        private void BindVersionDate(Script.IHashObject data)
        {
            Assembly asm = this.GetType().Assembly;
            AssemblyName an = asm.GetName();
            // CodeBase is a file URI, so it is converted to a local path before FileVersionInfo
            // reads the file's version resource. The assembly used is the one containing this
            // object's runtime type.
            string path = new Uri(an.CodeBase).LocalPath;
            DateTime time = InternalUtils.GetAssemblyModifiedTime(asm);
            System.Diagnostics.FileVersionInfo vi=System.Diagnostics.FileVersionInfo.GetVersionInfo(path);//映射dll
            data["GalbeniaWeb-ModifiedTime"] = string.Format("Galbenia.Web.dll最后修改时间：{0},文件版本：{1}", time,vi.FileVersion);
        }

        private void TestHash(Script.IHashObject data)
        {
            string q = null;
            if (Request != null)
            {
                // Uses the parsed request parameters when the context has them, encoded with
                // DictionaryToQueryString. Otherwise it joins the raw query string and form body.
                IDictionary<string,object> p=Context.RequestParams;
                if (p != null)
                {
                    q = InternalUtils.DictionaryToQueryString(p);
                }
                else
                {
                    q = Context.Request.QueryString.ToString() + Context.Request.Form.ToString();
                }
                if (!string.IsNullOrEmpty(q))
                {
                    // A '?' is added only when there is something to append. The postfix is the
                    // bare controller name when the query is empty, and also when Request is null,
                    // because concatenating a null string adds nothing.
                    q = '?' + q;
                }
            }
            q = Context.PageInfo.GspxControllerName + q;
            data["Is64BitSystem"] = Environment.Is64BitOperatingSystem;
            data["Is64BitProcess"] = Environment.Is64BitProcess;
            data["Net"] = Environment.Version.ToString();
            data["postfix"] = q;
            // For example, controller "X" with parameter a=1 gives the postfix "X?a=1", and PageId
            // is StringUtils.GetHashCode of that text.
            data["PageId"] = Galbenia.Common.StringUtils.GetHashCode(q);
            data["hashTest1"] = string.Format("hash({0})={1}", Context.PageInfo.GspxControllerName, Galbenia.Common.StringUtils.GetHashCode(Context.PageInfo.GspxControllerName));
            // Puts the library's own hash next to the runtime's String.GetHashCode for the same
            // literal, shown in hex. The runtime hash is not guaranteed to be the same across .NET
            // versions or process bitness, and the three entries above record both.
            data["Welrera.ErpLogin1"] = Galbenia.Common.StringUtils.GetHashCode("Welrera.ErpLogin");
            data["Welrera.ErpLogin2"] = "Welrera.ErpLogin".GetHashCode().ToString("x");
        }
        
        private Script.IHashObject GetCuidInfo2(ulong cuid)
        {
            Script.IHashObject r = Script.Cuid.GetCuidInfo(cuid);
            r["cuid"] = cuid.ToString();
            // Casting to long lets Convert.ToString render all 64 bits in two's complement, so
            // values above long.MaxValue keep their high bit. For example, 5 gives 61 zeros
            // followed by "101".
            r["cuid2"] = Convert.ToString((long)cuid, 2).PadLeft(64, '0');
            return r; 
        }

        [WebMethod]
        public Script.IHashObject GetCuidInfo()
        {
            // Generates a new Cuid and returns its details, with the decimal and binary forms
            // added.
            ulong cuid = Script.Cuid.NewCuid();
            return GetCuidInfo2(cuid);
        }

        [WebMethod]
        public Script.IHashObject GetCuidInfo2(string cuidStr)
        {
            ulong cuid;
            // Rejects null, empty, negative, non-numeric and out-of-range text. Valid input is
            // passed on to the ulong overload.
            if (!ulong.TryParse(cuidStr, out cuid))
            {
                throw new Exception("Cuid格式不正确");
            }
            return GetCuidInfo2(cuid);
        }
    }
}
