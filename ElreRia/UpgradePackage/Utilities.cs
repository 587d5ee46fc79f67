/*
 * Static helpers for an upgrade package: message boxes, the running assembly's folder, copying and
 * clearing folders, reading a stream as text, stopping and starting the iisadmin service, removing
 * a window's Close command, and forcing a reboot. Copy and ClearFolder walk directory trees.
 * stopIis and StartIIS do nothing unless the IIS registry key exists. DisableCloseButton and
 * Restart rely on the Win32 constants and P/Invoke declarations in the reboot region. Restart must
 * enable the shutdown privilege on its own token before it asks Windows to reboot.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Reflection;
using System.ServiceProcess;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using System.Windows.Forms;
namespace ElreRia.UpgradePackage
{
    class Utilities
    {
        public static void DisableCloseButton(IntPtr hWnd)
        {
            // A bRevert of 0 returns the window's own modifiable copy of the system menu instead
            // of resetting it to the default.
            IntPtr hMenu = GetSystemMenu(hWnd, 0);
            // MF_REMOVE without a by-position flag means the second argument is read as a command
            // id, so the entry whose command is SC_CLOSE is removed.
            RemoveMenu(hMenu, SC_CLOSE, MF_REMOVE);
        }
        /// <summary>
        /// 显示提示信息
        /// </summary>
        /// <param name="message"></param>
        public static void ShowAlert(string message)
        {
            MessageBox.Show(message, "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
        /// <summary>
        /// 显示询问信息
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public static bool ShowQuery(string message)
        {
            return MessageBox.Show(message, "提示", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
        }
        /// <summary>
        /// 获取应用程序所在目录
        /// </summary>
        /// <returns></returns>
        public static string GetApplicationFolder()
        {
            // Gives the folder of the assembly that contains this class, which may differ from the
            // folder of the process's entry program.
            return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        }
        /// <summary>
        /// 复制文件夹下所有的文件和文件夹
        /// </summary>
        /// <param name="source"></param>
        /// <param name="dest"></param>
        public static void Copy(string source, string dest)
        {
            // The top level of dest must already exist, because only subfolders are created here.
            // For example, source\a\b.txt causes dest\a to be created, and the recursive call then
            // copies b.txt to dest\a\b.txt.
            DirectoryInfo target = new DirectoryInfo(source);
            DirectoryInfo[] dirs = target.GetDirectories();
            for (int i = 0; i < dirs.Length; i++)
            {
                string newDir = System.IO.Path.Combine(dest, dirs[i].Name);
                Directory.CreateDirectory(newDir);
                if (File.Exists(dirs[i].FullName) == false)
                    Copy(dirs[i].FullName, newDir);
            }
            FileInfo[] fileNames = target.GetFiles();
            for (int i = 0; i < fileNames.Length; i++)
            {
                string path = System.IO.Path.Combine(dest, fileNames[i].Name);
                // A file is skipped when dest already holds a directory of that name. Otherwise
                // the overwrite flag replaces any existing file.
                if (Directory.Exists(path) == false)
                    File.Copy(fileNames[i].FullName, path, true);
            }
        }
        /// <summary>
        /// 解密流得到数据
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static string Decrypt(Stream s)
        {
            // Decodes the rest of the stream as text with Encoding.Default. Disposing the reader
            // also closes s, so the caller cannot reuse the stream afterwards.
            StreamReader reader = new StreamReader(s, Encoding.Default);
            string result = reader.ReadToEnd();
            reader.Dispose();
            return result;
        }
        #region 终止IIS
        /// <summary>
        /// 终止IIS
        /// </summary>
        public static void stopIis()
        {
            try
            {

                //判断是否安装IIS
                RegistryKey rkInetStp = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\InetStp");
                // Without the InetStp key, IIS is treated as not installed and the method returns
                // without touching any service.
                if (rkInetStp == null)
                   return;

                ServiceController sc = new ServiceController("iisadmin");
                // Logged before and after the stop so the log shows how the status changed.
                ElreRia.UpgradePackage.Helpers.Utils.WriteErrorLog("iisadmin.Status=" + sc.Status);
                // Each wait is capped at two minutes. WaitForStatus throws when the limit passes,
                // and that exception ends up in the catch below.
                if (sc.Status == ServiceControllerStatus.Running)
                {
                    sc.Stop();
                    sc.WaitForStatus(ServiceControllerStatus.Stopped, new TimeSpan(0, 2, 0));
                }
                // Transitional states are waited out before stopping. For example, StartPending
                // waits for Running, then stops the service and waits for Stopped.
                if (sc.Status == ServiceControllerStatus.PausePending)
                {
                    sc.WaitForStatus(ServiceControllerStatus.Paused, new TimeSpan(0, 2, 0));
                    sc.Stop();
                    sc.WaitForStatus(ServiceControllerStatus.Stopped, new TimeSpan(0, 2, 0));
                }
                else if (sc.Status == ServiceControllerStatus.StartPending || sc.Status == ServiceControllerStatus.ContinuePending)
                {
                    sc.WaitForStatus(ServiceControllerStatus.Running, new TimeSpan(0, 2, 0));
                    sc.Stop();
                    sc.WaitForStatus(ServiceControllerStatus.Stopped, new TimeSpan(0, 2, 0));
                }
                else if (sc.Status == ServiceControllerStatus.StopPending)
                {
                    sc.WaitForStatus(ServiceControllerStatus.Stopped, new TimeSpan(0, 2, 0));
                }
                else if (sc.Status == ServiceControllerStatus.Paused)
                {
                    sc.Stop();
                    sc.WaitForStatus(ServiceControllerStatus.Stopped, new TimeSpan(0, 2, 0));
                }
                ElreRia.UpgradePackage.Helpers.Utils.WriteErrorLog("iisadmin.Status=" + sc.Status);
            }
            catch (Exception ex)
            {
                // A missing service, denied access or a timeout only reaches the console, so the
                // caller cannot tell that the stop failed.
                System.Console.WriteLine(ex.Message);
            }
        }
        public static void StartIIS()
        {
            try
            {
                RegistryKey rkInetStp = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\InetStp");
                if (rkInetStp == null)
                    return;
                ServiceController sc = new ServiceController("iisadmin");
                // Start does not wait for Running. It throws if the service is already running,
                // and that exception is caught and written to the console.
                sc.Start();
                sc.Refresh();
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
        }

        #endregion
        #region 重启系统
        /// <summary>
        /// Mirrors TOKEN_PRIVILEGES with a single privilege entry. Pack = 1 lays out the 4-byte
        /// count, 8-byte LUID and 4-byte attributes back to back, 16 bytes in all.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct TokPriv1Luid
        {
            public int Count;
            public long Luid;
            public int Attr;
        }
        /// <summary>
        /// Win32 values passed to the imported functions below. The EWX values are bit flags that
        /// can be OR-ed together.
        /// </summary>
        internal const int SE_PRIVILEGE_ENABLED = 0x00000002;
        internal const int TOKEN_QUERY = 0x00000008;
        internal const int TOKEN_ADJUST_PRIVILEGES = 0x00000020;
        internal const string SE_SHUTDOWN_NAME = "SeShutdownPrivilege";
        internal const int EWX_LOGOFF = 0x00000000;
        internal const int EWX_SHUTDOWN = 0x00000001;
        internal const int EWX_REBOOT = 0x00000002;
        internal const int EWX_FORCE = 0x00000004;
        internal const int EWX_POWEROFF = 0x00000008;
        internal const int EWX_FORCEIFHUNG = 0x00000010;
        private const int SC_RESTORE = 0xF120;
        private const int SC_MOVE = 0xF010;
        private const int SC_SIZE = 0xF000;
        private const int SC_MINIMIZE = 0xF020;
        private const int SC_MAXIMIZE = 0xF030;
        private const int SC_CLOSE = 0xF060;
        private const int MF_REMOVE = 0x1000;
        [DllImport("User32.dll")]
        private static extern IntPtr GetSystemMenu(IntPtr hWnd, int bRevert);
        [DllImport("User32.dll")]
        private static extern int RemoveMenu(IntPtr hMenu, int nPosition, int wFlags);
        [DllImport("kernel32.dll", ExactSpelling = true)]
        internal static extern IntPtr GetCurrentProcess();
        [DllImport("advapi32.dll", ExactSpelling = true, SetLastError = true)]
        internal static extern bool OpenProcessToken(IntPtr h, int acc, ref IntPtr phtok);
        [DllImport("advapi32.dll", SetLastError = true)]
        internal static extern bool LookupPrivilegeValue(string host, string name, ref long pluid);
        [DllImport("advapi32.dll", ExactSpelling = true, SetLastError = true)]
        internal static extern bool AdjustTokenPrivileges(IntPtr htok, bool disall, ref TokPriv1Luid newst, int len, IntPtr prev, IntPtr relen);
        [DllImport("user32.dll", ExactSpelling = true, SetLastError = true)]
        internal static extern bool ExitWindowsEx(int flg, int rea);
        internal static void Restart()
        {
            try
            {
                bool ok;
                TokPriv1Luid tp;
                IntPtr hproc = GetCurrentProcess();
                IntPtr htok = IntPtr.Zero;
                // The token is opened with adjust and query rights so that the shutdown privilege
                // can be enabled before ExitWindowsEx. A reboot request without that privilege is
                // refused by Windows.
                ok = OpenProcessToken(hproc, TOKEN_ADJUST_PRIVILEGES | TOKEN_QUERY, ref htok);
                tp.Count = 1;
                tp.Luid = 0;
                tp.Attr = SE_PRIVILEGE_ENABLED;
                // Looks up the local LUID of SeShutdownPrivilege and writes it straight into the
                // struct, which already has Count 1 and the enabled attribute.
                ok = LookupPrivilegeValue(null, SE_SHUTDOWN_NAME, ref tp.Luid);
                // disall is false, so only the listed privilege changes. A length of 0 and null
                // pointers mean the previous state is not returned.
                ok = AdjustTokenPrivileges(htok, false, ref tp, 0, IntPtr.Zero, IntPtr.Zero);
                // EWX_FORCE | EWX_REBOOT is 0x2 | 0x4 = 0x6, a reboot that does not wait for
                // applications to agree. The reason code is 0.
                ok = ExitWindowsEx(EWX_FORCE | EWX_REBOOT, 0);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }
        #endregion
        /// <summary>
        /// 清空文件夹
        /// </summary>        
        public static void ClearFolder(String folder)
        {
            // A folder that does not exist is a no-op. Names are collected before anything is
            // deleted.
            if (Directory.Exists(folder))
            {
                List<string> files = new List<string>();
                List<string> foldrs = new List<string>();
                DirectoryInfo dir = new DirectoryInfo(folder);
                FileInfo[] fileinfo = dir.GetFiles();
                DirectoryInfo[] childs = dir.GetDirectories();
                for (int i = 0; i < fileinfo.Length; i++)
                    files.Add(fileinfo[i].FullName);
                for (int i = 0; i < childs.Length; i++)
                    foldrs.Add(childs[i].FullName);
                // Files are deleted without a try, so the first failure stops the method before
                // any subfolder is removed.
                for (int i = 0; i < files.Count; i++)
                {
                    File.Delete(files[i]);
                }
                for (int i = 0; i < foldrs.Count; i++)
                {
                    // Kept subfolders are matched case-insensitively on the end of the full path.
                    // So "OA" and "Script" survive, but so would a name like "Data_oa". Only
                    // top-level subfolders are checked, and everything inside a deleted one goes
                    // with it.
                    if (foldrs[i].ToLower().EndsWith("oa") || foldrs[i].ToLower().EndsWith("script"))
                    {
                        continue;
                    }
                    try
                    {
                        Directory.Delete(foldrs[i], true);
                    }
                    catch (Exception ex)
                    {
                        // A subfolder that cannot be deleted is logged and skipped, and the loop
                        // goes on to the next one.
                        ElreRia.UpgradePackage.Helpers.Utils.WriteExceptionLog(ex);
                    }
                }
            }
        }
    }
}
