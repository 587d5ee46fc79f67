/*
 * Shared helpers for the upgrade tool: appending error and exception records to Log.txt, detecting
 * process bitness, probing the network with a DNS lookup, starting a cleanup program and
 * restarting IIS through iisreset. Every log method appends to Log.txt under LogPath, so the file
 * keeps growing across runs. The methods keep no state and can be called in any order.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using ElreRia.UpgradePackage;
namespace ElreRia.UpgradePackage.Helpers
{
    /// <summary>
    /// 工具类
    /// </summary>
    public static class Utils
    {
        /// <summary>
        /// The log writers in Utils and DogHelper combine this root with Log.txt, so changing it
        /// moves all of them.
        /// </summary>
        public static string LogPath { get { return "C:\\"; } }
        /// <summary>
        /// 发布错误日志
        /// </summary>
        /// <param name="msg">日志内容</param>
        public static void WriteErrorLog(string msg)
        {

            // The nested using blocks close the writer and the file even if a write throws.
            using (FileStream fs = new FileStream(Path.Combine(LogPath, "Log.txt"), FileMode.Append, FileAccess.Write))
            {
                using (StreamWriter sw = new StreamWriter(fs))
                {
                    sw.WriteLine("\n*************************************\n");
                    sw.WriteLine(DateTime.Now.ToString());
                    sw.Write(msg);
                    sw.WriteLine("\n*************************************\n");
                    sw.Flush();
                }
            }
        }
        public static void WriteExceptionLog(Exception ex)
        {
            using (FileStream fs = new FileStream(Path.Combine(LogPath, "Log.txt"), FileMode.Append, FileAccess.Write))
            {
                using (StreamWriter sw = new StreamWriter(fs))
                {
                    sw.WriteLine("\n*************************************\n");
                    sw.WriteLine(DateTime.Now.ToString());
                    sw.WriteLine("-------------------------");
                    sw.WriteLine(ex.Message);
                    sw.WriteLine("-------------------------");
                    sw.WriteLine(ex.Source);
                    sw.WriteLine("-------------------------");
                    sw.WriteLine(ex.StackTrace);
                    sw.WriteLine("-------------------------");
                    sw.WriteLine("\n*************************************\n");
                    sw.Flush();
                }
            }
        }

        /// <summary>
        /// Reports the bitness of the running process rather than of Windows, so a 32-bit process
        /// on 64-bit Windows gets "32". A pointer size other than 4 or 8 leaves the empty string.
        /// </summary>
        public static string Distinguish64or32System()
        {
            string distinguish = string.Empty;

            if (IntPtr.Size == 8)
            {
                distinguish = "64";
            }
            else if (IntPtr.Size == 4)
            {
                distinguish = "32";
            }
            return distinguish;


        }


        /// <summary>
        /// Treats the network as reachable when DNS resolves the fixed host name. Any exception,
        /// including an empty AddressList at index 0, gives false.
        /// </summary>
        public static bool CheckInternet()
        {
            string hostName = "www.vendor.example";
            string realpos = "";

            try
            {
                IPHostEntry host = Dns.GetHostEntry(hostName);

                realpos = host.AddressList[0].ToString();
            }
            catch
            {

                return false;
            }

            return true;
        }

        /// <summary>
        /// Starts UninsetFiles.exe from the running executable's folder and passes this process's
        /// id as its only argument; if the start fails, the user is told to clean that folder by
        /// hand.
        /// </summary>
        public static void DelFile()
        {
            string filepath = Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName);
            try
            {
                System.Diagnostics.Process.Start(filepath + "\\UninsetFiles.exe", System.Diagnostics.Process.GetCurrentProcess().Id.ToString());
            }
            catch (Exception)
            {

                Utilities.ShowAlert(string.Format("调用清理程序失败，请手动清理 {0} 目录", filepath));
            }
        }

        /// <summary>
        /// 记录错误
        /// </summary>
        /// <param name="e"></param>
        public static void writeUpDateLog(Exception e)
        {
            // Uses the same format as DogHelper.writeUpDateLog(Exception) but does not exit the
            // application.
            string strFile = Path.Combine(LogPath, "Log.txt");
            //如果不存在此文件，则创建该文件
            FileStream aFile = new FileStream(strFile, FileMode.Append, FileAccess.Write);

            //得到可写的文件流的对象。
            StreamWriter sw = new StreamWriter(aFile);
            //将数据添加到流的最后。


            sw.WriteLine(System.DateTime.Now.ToString());
            sw.WriteLine("Message:" + e.Message);
            sw.WriteLine(e.StackTrace);
            sw.WriteLine("---------------------------------------------------------------------------\n");
            sw.Flush();
            sw.Close();
            aFile.Close();

        }

        /// <summary>
        /// 重启IIS
        /// </summary>
        /// <returns></returns>
        public static bool RestartIIS()
        {
            int code;
            Process p = new Process();
            // iisreset is taken from the Windows system directory; its output is redirected so it
            // can be read and echoed to the console.
            string cmd = Environment.SystemDirectory + "\\iisreset.exe";
            p.StartInfo.Arguments = "/RESTART";
            p.StartInfo.FileName = cmd;

            p.StartInfo.UseShellExecute = false;
            p.StartInfo.RedirectStandardOutput = true;
            p.StartInfo.CreateNoWindow = true;

            try
            {
                p.Start();

                StreamReader reader = p.StandardOutput;//截取输出流
                // Reading all of the output before WaitForExit keeps the child process from
                // blocking on a full output pipe.
                Console.WriteLine(reader.ReadToEnd());

                p.WaitForExit();
                code = p.ExitCode;
                p.Close();

                // Only exit code 0 counts as success; an exception while starting or waiting is
                // logged through WriteExceptionLog and gives false.
                if (code != 0)
                    return false;
                else
                    return true;
            }

            catch (Exception e)
            {
                p.Close();
                WriteExceptionLog(e);
                return false;
            }
        }

       
        /// <summary>
        /// 测试用
        /// </summary>
        /// <returns></returns>
        public static string deldirtest()
        {
            // Lists the top-level folders on drive D whose path contains "d:\s_"; for example
            // "d:\s_backup" adds "d:\s_backup,". A comma follows every match, including the last.
            DirectoryInfo folder = new DirectoryInfo(@"d:\");
            string filelog = "";
            foreach (DirectoryInfo item in folder.GetDirectories())
            {
                if (item.FullName.Contains(folder.FullName + "s_"))
                {
                    filelog = filelog + item.FullName + ",";
                }
            }

            return filelog;

        }

    }
}
