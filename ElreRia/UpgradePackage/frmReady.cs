/*
 * Dialog that tells the user a restart is needed to finish the upgrade. Both buttons register
 * Setup.exe in RunOnce so it starts again at the next logon. The restart button then calls
 * Utilities.Restart and exits, and the other button only exits. The window title depends on
 * InitProduceInfo.producename and isTop.
 */
using System;
using System.Windows.Forms;

namespace ElreRia.UpgradePackage {
    public partial class frmReady : Form {
        [System.Runtime.InteropServices.DllImport("user32", EntryPoint = "ExitWindowsEx")]
        public static extern long ExitWindowsEx(uint uFlags, uint dwReserved);
        public const uint LOGOFF = 0x00000000;
        public const uint SHUTDOWN = 0x00000001;
        public const uint REBOOT = 0x00000002;
        public uint dwReserved = 0x00;

        public frmReady() {
            InitializeComponent();
            // The designer also attaches btnRestartLater_Click_1 to the cancel button, so one
            // click runs both handlers, and only this one does any work.
            btnRestart.Click += new EventHandler(btnRestart_Click);
            btnRestartLater.Click += new EventHandler(btnRestartLater_Click);

            // Any product name other than A8, V3 or V1 gets the default title.
            switch (InitProduceInfo.producename) {
                case "A8":
                    this.Text = (!InitProduceInfo.isTop) ? "星辰分销ERP A8 升级程序" : "星辰分销ERP A8 Top 升级程序";
                    break;
                case "V3":
                    this.Text = (InitProduceInfo.isTop == false) ? "星辰分销ERP V3 升级程序" : "星辰分销ERP V3Ⅱ Top 升级程序";
                    break;
                case "V1":
                    this.Text = (InitProduceInfo.isTop == false) ? "星辰分销ERP V1 升级程序" : "星辰分销ERP V1 Top 升级程序";
                    break;
                default:
                    this.Text = "星辰 汽配汽修 升级程序";
                    break;
            }

        }

        private bool SetRestart() {
            try {
                Microsoft.Win32.RegistryKey hk = Microsoft.Win32.Registry.LocalMachine;
                // CreateSubKey opens the RunOnce key and creates it if it is absent; the value
                // runs "Setup.exe -c" from the application folder.
                Microsoft.Win32.RegistryKey runKey = hk.CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\RunOnce");
                string setupFileName = System.IO.Path.Combine(Utilities.GetApplicationFolder(), "Setup.exe -c");
                runKey.SetValue("QuavoZa", setupFileName);
                hk.Close();
                return true;
            } catch {
                Utilities.ShowAlert("无法将升级程序设置为启动项，请启用相关选项，然后重新再试");
                return false;
            }
        }

        private void btnRestartLater_Click(object sender, EventArgs e) {
            SetRestart();
            Application.Exit();
        }

        private void btnRestart_Click(object sender, EventArgs e) {
            if (SetRestart()) {
                // The restart is requested only after the RunOnce entry has been written.
                Utilities.Restart();
                Application.Exit();

            }

        }

        private void btnRestartLater_Click_1(object sender, EventArgs e) {

        }


    }
}
