/*
 * Upgrades databases one at a time by running sqlcmd with a single script file. The outcome is
 * reported through the return value: null, the name of the failed database, or an empty string.
 * Both log helpers on Utils record the details of any failure.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using ElreRia.UpgradePackage.Helpers;

namespace ElreRia.UpgradePackage
{
    /// <summary>
    /// 用 sqlcmd 对选中的数据库逐个执行升级脚本
    /// </summary>
    public static class Runner
    {
        /// <summary>
        /// 逐个数据库执行脚本，遇到失败的库即停止。
        /// 返回 null 表示执行器本身失败(脚本不存在、sqlcmd 无法启动)，
        /// 返回库名表示该库升级失败，返回空串表示全部成功。
        /// 每个库的输出写入 logPath 下的 UpgradeDB_库名.log。
        /// </summary>
        public static string UpgradeDatabase(string uid, string pwd, string server, List<string> databases, string scriptFile, string logPath, string sqlcmdPath)
        {
            try
            {
                // A missing script is reported as a runner failure before any database is touched.
                if (!File.Exists(scriptFile))
                {
                    Utils.WriteErrorLog("升级脚本不存在:" + scriptFile);
                    return null;
                }
                foreach (string database in databases)
                {
                    // The database name is used unchanged in the log file name.
                    string log = Path.Combine(logPath, "UpgradeDB_" + database + ".log");
                    // -b：脚本出错时以非零退出码结束
                    string args = string.Format("-S \"{0}\" -U \"{1}\" -P \"{2}\" -d \"{3}\" -i \"{4}\" -o \"{5}\" -b", server, uid, pwd, database, scriptFile, log);
                    using (Process process = new Process())
                    {
                        process.StartInfo.FileName = sqlcmdPath;
                        process.StartInfo.Arguments = args;
                        process.StartInfo.UseShellExecute = false;
                        process.StartInfo.CreateNoWindow = true;
                        process.Start();
                        // The wait has no timeout, and the databases run strictly in list order.
                        process.WaitForExit();
                        if (process.ExitCode != 0)
                        {
                            Utils.WriteErrorLog(string.Format("升级数据库{0}失败，退出码{1}，日志:{2}", database, process.ExitCode, log));
                            // Databases before this one stay upgraded; the ones after it are not
                            // attempted.
                            return database;
                        }
                    }
                }
                // An empty database list also returns an empty string.
                return string.Empty;
            }
            catch (Exception ex)
            {
                // For example, a sqlcmdPath that cannot be started makes Process.Start throw, and
                // this block turns that into a null return.
                Utils.WriteExceptionLog(ex);
                return null;
            }
        }
    }
}
