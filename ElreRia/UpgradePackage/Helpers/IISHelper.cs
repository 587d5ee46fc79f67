/*
 * Creates a virtual directory by running a tool from the application's SysTools folder, and reads
 * an IIS metabase tree through System.DirectoryServices into nested SiteInfo records.
 * CreateVirSite passes both values through EscapeArgument, wraps each in double quotes and reports
 * success from the tool's exit code. getSiteList walks DirectoryEntry children depth-first and
 * builds results bottom-up, so each server or virtual directory can take its nested entries from
 * the recursive call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;

namespace ElreRia.UpgradePackage.Helpers
{
    internal static class IISHelper
    {
        public static bool CreateVirSite(string sitename, string directoryName)
        {
            try
            {
                System.Diagnostics.Process process = new System.Diagnostics.Process();
                process.StartInfo.FileName = Utilities.GetApplicationFolder() + "\\SysTools\\ngalbenia.exe";

                // Each value is escaped and then quoted, followed by a fixed flag string. When
                // either value is null or empty the process still starts; the only difference is
                // the extra log line below, which records the unescaped values.
                process.StartInfo.Arguments = string.Format("\"{0}\" \"{1}\" {2}", EscapeArgument(sitename), EscapeArgument(directoryName), "-integrated -version v4.0.30319");
                if (string.IsNullOrEmpty(sitename) || string.IsNullOrEmpty(directoryName))
                {
                    Utils.WriteErrorLog("创建虚拟目录，调用ncarpa.exe 参数: " + string.Format("\"{0}\" \"{1}\" {2}", sitename, directoryName, "-integrated -version v4.0.30319"));
                }
                process.StartInfo.UseShellExecute = false;
                process.StartInfo.CreateNoWindow = true;
                process.StartInfo.RedirectStandardOutput = true;
                process.Start();
                // Standard output is read to the end before WaitForExit, so the child can't block
                // on a full output pipe while this side waits for it to exit.
                string result = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                if (!string.IsNullOrEmpty(result))
                {
                    Console.WriteLine(result);
                }

                // Success means exit code 1 exactly. Any other code, including 0, returns false,
                // and any exception is logged and also returns false.
                return process.ExitCode == 1;
            }
            catch (Exception ex)
            {
                Utils.WriteExceptionLog(ex);
                return false;
            }
        }

        /// <summary>
        /// Escapes text for use inside a double-quoted Windows command-line argument. Backslashes
        /// right before a quote are doubled and the quote gets its own backslash. Trailing
        /// backslashes are doubled so they don't escape the closing quote. For example a\"b becomes
        /// a\\\"b, and C:\dir\ becomes C:\dir\\. Null passes through unchanged.
        /// </summary>
        private static string EscapeArgument(string value)
        {
            if (value == null)
                return value;
            value = Regex.Replace(value, @"(\\*)""", @"$1$1\""");
            return Regex.Replace(value, @"(\\+)$", @"$1$1");
        }

        public static List<SiteInfo> getSiteList(System.DirectoryServices.DirectoryEntry entry)
        {
            List<SiteInfo> listSites = new List<SiteInfo>();


            foreach (System.DirectoryServices.DirectoryEntry site in entry.Children)
            {

                // Recursing before the schema check builds every child's subtree first. For
                // entries of any other schema class this result is dropped, so nothing beneath
                // them is returned.
                List<SiteInfo> childrenSite = getSiteList(site);

                if (site.SchemaClassName == "IIsWebServer")
                {

                    SiteInfo siteinfo = new SiteInfo();

                    siteinfo.Name = site.Properties["ServerComment"].Value.ToString();



                    // A server takes its Path and Children from the first entry of its own
                    // recursive result, so that result must hold at least one entry or the
                    // indexing throws. Only that entry's children are copied, into a fresh list.
                    siteinfo.Path = childrenSite[0].Path;

                    siteinfo.ApplicationName = site.Properties["AppPoolId"].Value.ToString();
                    siteinfo.IsApp = true;

                    siteinfo.Children = new List<SiteInfo>();

                    foreach (SiteInfo sitespecial in childrenSite[0].Children)
                        siteinfo.Children.Add(sitespecial);
                    listSites.Add(siteinfo);
                }
                else if (site.SchemaClassName == "IIsWebVirtualDir")
                {
                    SiteInfo siteinfo = new SiteInfo();

                    siteinfo.Name = site.Name;
                    siteinfo.Path = site.Properties["Path"].Value.ToString();
                    siteinfo.Children = childrenSite;
                    siteinfo.ApplicationName = site.Properties["AppPoolId"].Value.ToString();
                    // IsApp stays false unless an AppRoot property is present with a non-empty
                    // value.
                    if (site.Properties.Contains("AppRoot"))
                        if (site.Properties["AppRoot"].Value != null && !string.IsNullOrEmpty(site.Properties["AppRoot"].Value.ToString()))
                            siteinfo.IsApp = true;

                    listSites.Add(siteinfo);
                }


            }
            return listSites;
        }
    }

    /// <summary>
    /// Tree node filled by getSiteList, which assigns a list to Children for both servers and
    /// virtual directories.
    /// </summary>
    public class SiteInfo
    {
        private string m_name;

        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }
        private string m_path;

        public string Path
        {
            get { return m_path; }
            set { m_path = value; }
        }

        private bool m_isapp;

        public bool IsApp
        {
            get { return m_isapp; }
            set { m_isapp = value; }
        }

        private string m_applicationName;

        public string ApplicationName
        {
            get { return m_applicationName; }
            set { m_applicationName = value; }
        }

        private List<SiteInfo> m_children;

        public List<SiteInfo> Children
        {
            get { return m_children; }
            set { m_children = value; }
        }
    }
}
