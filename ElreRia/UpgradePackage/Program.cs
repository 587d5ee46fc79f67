/*
 * Entry point for the upgrade tool. It checks the registry for .NET Framework 4.0 and, when it is
 * present, runs frmMain. Otherwise it asks the user, registers setup.exe to run once at the next
 * logon, runs the bundled framework installer and, if the framework is then found, requests a
 * restart through Utilities.Restart. The RunOnce entry is written before the installer runs, so
 * setup starts again after the reboot.
 */
using System;
using System.Linq;
using Microsoft.Win32;
using System.Windows.Forms;
using System.IO;
using ElreRia.UpgradePackage.Helpers;

namespace ElreRia.UpgradePackage {
    static class Program {
        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        [STAThread]
        static void Main(string[] args) {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // When the framework is missing, frmMain is not shown in this run; it appears only
            // when setup.exe runs again after the restart.
            if (!CheckInstallFramework()) {
                if (MessageBox.Show("安装程序检测到系统尚未安装.net Framework 4.0，单击确定开始安装,框架安装后系统将自动重启", "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning) == DialogResult.OK) {
                    Helpers.Utils.WriteErrorLog("Application.StartupPath" + Application.StartupPath);
                    SetRunItem();
                    InstallFramework();
                    // This second check follows the installer: if the framework is still not
                    // registered, Main returns without a restart and the RunOnce entry stays in
                    // place.
                    if (!CheckInstallFramework()) {
                        return;
                    }
                    Utilities.Restart();
                    MessageBox.Show("安装.net Framework 4.0成功，电脑马上重新启动", "提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    // Keeps the process from returning from Main for 50 seconds while the restart
                    // proceeds.
                    System.Threading.Thread.Sleep(50000);
                } else {
                    return;
                }




            } else {
                Application.Run(new frmMain());
            }


        }

        /// <summary>
        /// 检查是否安装.net Framework4.0
        /// </summary>
        /// <returns></returns>
        static bool CheckInstallFramework() {
            // Presence is judged by at least one value under the v4.0 policy key; a missing key
            // and an empty key both count as not installed.
            RegistryKey hk = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\.NETFramework\policy\v4.0");
            if (hk == null || hk.ValueCount < 1) {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 配置框架安装成功后自动启动
        /// </summary>
        static void SetRunItem() {
            // Writes under HKLM, which needs administrator rights; the value runs setup.exe from
            // the startup folder once at the next logon.
            RegistryKey hk = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\RunOnce", true);
            hk.SetValue("GRASP ERP", Application.StartupPath + "\\setup.exe");
        }

        /// <summary>
        /// 安装.net Framework4.0
        /// </summary>
        static void InstallFramework() {
            string setupfile = Utilities.GetApplicationFolder();
            string frameworkPath = Path.Combine(setupfile, "Program\\setup\\dotNetFx40.exe");
            // If the installer is missing, the user is told to install by hand, and the second
            // check in Main then returns.
            if (!File.Exists(frameworkPath)) {
                MessageBox.Show(".net Framework 4.0安装文件不存在，请手工安装!");
                return;
            }
            System.Diagnostics.Process p = new System.Diagnostics.Process();
            p.StartInfo.FileName = frameworkPath;
            p.StartInfo.Arguments = "/norestart";
            p.Start();
            // Waits for the installer to finish; the /norestart argument keeps it from rebooting
            // by itself, so Main requests the restart.
            p.WaitForExit();
        }

        #region 记录调用加密锁过程
        /// <summary>
        /// 记录调用加密锁过程
        /// </summary>
        private static void writeDogInfo(string ProductSeries, string ProductNO, string DogNO, string errType) {
            // Writes to a fixed path instead of Utils.LogPath, shows the password only as
            // asterisks, and calls Application.Exit after logging.
            string strFile = @"C:\Log.txt";
            //如果不存在此文件，则创建该文件
            FileStream aFile = new FileStream(strFile, FileMode.Append, FileAccess.Write);

            //得到可写的文件流的对象。
            StreamWriter sw = new StreamWriter(aFile);
            //将数据添加到流的最后。


            sw.WriteLine(System.DateTime.Now.ToString());
            sw.WriteLine(errType);
            sw.WriteLine("productInfo.ProductSeries=" + ProductSeries);
            sw.WriteLine("InitProduceInfo.pSeriesPw=******");
            sw.WriteLine("productInfo.ProductNO=" + ProductNO);
            sw.WriteLine("productInfo.DogNO=" + DogNO);
            sw.WriteLine("---------------------------------------------------------------------------\n");
            sw.Flush();
            sw.Close();
            aFile.Close();
            Application.Exit();
        }

        #endregion




    }
}
