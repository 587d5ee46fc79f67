/*
 * Drives a wizard that upgrades an installed web program, its SQL Server databases, or both.
 * btnNext_Click and btnPre_Click move between stacked step panels by switching their Visible
 * flags: install path, server credentials, then database list. btnStartUpgrade_Click then starts
 * bgwWorder_DoWork on a BackgroundWorker. That method stops IIS, kills memcached, copies package
 * files, repoints the IIS site, restarts IIS and sets the pool identity, and then runs the SQL
 * script against the databases gathered in selectdatabase. RunWorkerCompleted starts follow-up
 * tools, launches a cleanup program and deletes a temp folder, while connection details pass
 * between steps through InitProduceInfo's static fields.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.ComponentModel;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Xml;
using Microsoft.Win32;
using System.ServiceProcess;
using System.Drawing;
using System.DirectoryServices;
using ElreRia.UpgradePackage.Helpers;
using Microsoft.Web.Administration;

namespace ElreRia.UpgradePackage
{
    /// <summary>
    /// The current wizard step is whichever step panel is frontmost and still Visible.
    /// groupBoxSelectPath was added to Controls first, so it sits in front, and groupBoxProgress
    /// was added last, so it sits behind the others. Hiding the panels above groupBoxProgress
    /// reveals it, and the code never hides groupBoxProgress itself.
    /// </summary>
    public class frmMain : Form
    {
        private Panel panel1;
        private Panel groupBoxSelectPath;
      
        private PictureBox pictureBox1;
        private Label label6;
        private CheckBox checkBoxNeedDataBaseUpdate;
        private CheckBox checkBoxNeedProgramUpdate;
        private Label label4;
        private Label label5;
        private TextBox txtPrgramRootDir;
        private Panel groupBoxServerInfo;
        private GroupBox groupBox31;
        private Label label9;
        private TextBox txtServerName;
        private Label label11;
        private Label label12;       
        private TextBox txtUserID;
        private TextBox txtPaw;
        private Panel groupBoxDatabaseList;
        private ListView listView1;
        private ColumnHeader ColumnHeader0;
        private ColumnHeader ColumnHeader1;
        private ColumnHeader ColumnHeader2;
        private Label label7;
        private Panel groupBoxProgress;
        private Marquee marquee1;
        private MessageLabel lblMessage;
        private Label label3;
        private Label label1;
        private Label label2;
        private Button btnStartUpgrade;
        private Button btnPre;
        private Button btnExit;
        private Button btnNext;
        private BackgroundWorker bgwWorder;
        private Button btnBrowserPath;
        private ColumnHeader columnHeader3;
        private TextBox programurl;
        private Label labURL;
        private CheckBox checkBox1;
        private static ThreadStart d;
        //存储目前库中版本一致的库名
        private static string dbnowtablename = string.Empty;
        /// <summary>
        /// Built in btnNext_Click as a run of bracketed names, for example 【db1】【db2】, one for each
        /// checked database whose version column equals InitProduceInfo.newdbversion. When it is
        /// not empty, the user must confirm upgrading databases that are already current.
        /// </summary>
        private static string checknewdb = string.Empty;
        #region-----用来标识升级结果---------
        /// <summary>
        /// Stays false until RunWorkerCompleted runs, and btnStartUpgrade_Click resets it.
        /// OnFormClosing prompts before closing whenever it is false, which includes the time
        /// before any upgrade has started.
        /// </summary>
        private bool _complete = false;
        #endregion--------
        //存储系统的数据库
        private List<String> databaselist = new List<string>();
        //存储用户选择的数据库
        private List<String> selectdatabase = new List<string>();

        /// <summary>
        /// Set by the worker from the IIS site whose physical path matched, or "Test" when no site
        /// matched.
        /// </summary>
        private string siteName = string.Empty;
        /// <summary>
        /// Pool name taken from the matched site. When it is empty, ExcuteInstalledConfig returns
        /// without touching any pool.
        /// </summary>
        private string applicationpoolName = string.Empty;

        /// <summary>
        /// When InitProduceInfo holds a stored connection string, its server, user and password
        /// fill the credential boxes, and DatabaseChoice fills the list at once from
        /// InitProduceInfo.connectionStr. A failure to parse the string or query the server is only
        /// logged, so the wizard still opens with the boxes partly filled.
        /// </summary>
        public frmMain()
        {
            InitializeComponent();
            if (InitProduceInfo.GetConnerctionStr() != "")
            {
                try
                {
                    SqlConnectionStringBuilder storedConn = new SqlConnectionStringBuilder(InitProduceInfo.GetConnerctionStr());
                    txtServerName.Text = storedConn.DataSource;
                    txtUserID.Text = storedConn.UserID;
                    txtPaw.Text = storedConn.Password;
                    DatabaseChoice();
                }
                catch (Exception ex)
                {
                    Utils.WriteExceptionLog(ex);
                }
            }
            // Start and Back stay hidden until btnNext_Click has passed the first step.
            btnStartUpgrade.Visible = false;
            btnPre.Visible = false;

            // The title from InitProduceInfo replaces the designer text set in
            // InitializeComponent.
            this.Text = InitProduceInfo.proTitle;

            // The worker events are wired here rather than in InitializeComponent. The
            // ProgressChanged handler is empty and ReportProgress is never called.
            bgwWorder.DoWork +=new DoWorkEventHandler(bgwWorder_DoWork);
            bgwWorder.RunWorkerCompleted +=new RunWorkerCompletedEventHandler(bgwWorder_RunWorkerCompleted);
            bgwWorder.ProgressChanged +=new ProgressChangedEventHandler(bgwWorder_ProgressChanged);

            marquee1.Visible = false;
            lblMessage.Text = string.Empty;

            // The URL box and its label are hidden at startup, and nothing in this form makes them
            // visible again.
            labURL.Visible = false;
            programurl.Visible = false;
        }

        #region --后台升级代码--
       
        /// <summary>
        /// Runs on the BackgroundWorker thread. Every early exit sets e.Result to false and the
        /// normal end sets it to true, because RunWorkerCompleted casts e.Result to bool. The
        /// finally block of the program step also runs on the returns at the IIS-stop and copy
        /// failures, so IIS is restarted even then.
        /// </summary>
        private void bgwWorder_DoWork(object sender, DoWorkEventArgs e)
        {
            // ShowMessage blocks 200 ms after each status change, so every step adds that delay to
            // the run.
            ShowMessage("正在升级......");            
            
            //升级程序
            if (checkBoxNeedProgramUpdate.Checked)
            {
                try
                {
                    //停止IIS
                    if (checkIISIsInstall())
                    {
                        if (!tryStopIis())
                        {
                            e.Result = false;
                            MessageBox.Show("IIS无法停止，升级过程中止!");
                            return;
                        }
                    }
                
                    // Kills every memcached process, polling for up to about 21 seconds. The bool
                    // result is not checked, so copying starts either way.
                    this.TryKillProcess("memcached");

                    //复制文件
                    if (!copyFile())
                    {
                        MessageBox.Show("升级文件复制失败，升级过程中止!");
                        e.Result = false;
                        return;
                    }
                    //查找原网站
                    string _SitePhyPath = txtPrgramRootDir.Text + "\\Program";
                    
                    // Lists sites through the IIS ADSI provider. Each site and its Children are
                    // compared with the install root plus \Program, after trimming and lowercasing
                    // both paths. Any match overwrites the earlier one, so the last match in
                    // enumeration order wins.
                    List<SiteInfo> sites = IISHelper.getSiteList(new DirectoryEntry("IIS://localhost/w3svc", "administrator", ""));
                    string _SiteName =string.Empty;
                    string applicationPoolName = string.Empty;

                    sites.ForEach(a =>
                    {
                        if (a.Path.Trim().ToLower() == _SitePhyPath.Trim().ToLower())
                        {
                            _SiteName = a.Name.Trim().ToLower();
                            applicationPoolName = a.ApplicationName;
                        }
                        a.Children.ForEach(b =>
                        {
                            if (b.Path.Trim().ToLower() == _SitePhyPath.Trim().ToLower())
                            {
                                _SiteName = b.Name.Trim().ToLower();
                                applicationPoolName = b.ApplicationName;
                            }
                        }
                        );
                    }
                        );
                   
                    ShowMessage("正在更新虚拟目录......");
                    //创建新的网站目录
                    if (string.IsNullOrEmpty(_SiteName))
                    {
                        _SiteName = "Test";
                        applicationPoolName = "Test";
                    }
                    // Copied to fields so that ExcuteInstalledConfig, called from the finally
                    // block, can read the pool name.
                    siteName = _SiteName;
                    applicationpoolName = applicationPoolName;
                    // A false result only shows a status message. The worker carries on and can
                    // still finish with e.Result true.
                    bool result = IISHelper.CreateVirSite(_SiteName, _SitePhyPath);
                    if (result)
                    {
                        ShowMessage("更新虚拟目录成功!");
                    }
                    else
                    {
                        ShowMessage("更新虚拟目录失败，请手动升级虚拟目录!");
                    }
                }
                catch (Exception ex)
                {
                    // An exception anywhere after IIS was stopped, such as from IISHelper or
                    // FileHelper, lands here: it is logged, a copy-failure message appears and IIS
                    // is restarted. The finally block then runs restartIis a second time.
                    Utils.WriteExceptionLog(ex);
                    MessageBox.Show("升级文件复制失败，升级过程中止!");
                    if (!restartIis())
                    {
                        MessageBox.Show("IIS启动失败, 请手动重启");
                    }
                    e.Result = false;
                    return;
                }
                finally
                {
                    // Runs after success, after every early return inside the try, and after the
                    // catch. Pool identity is set only when this restart reports success.
                    if (!restartIis())
                    {
                        MessageBox.Show("IIS启动失败, 请手动重启!");
                    }
                    else
                    {
                      ExcuteInstalledConfig();
                    }
                    ShowMessage("");
                }
            }
            //升级数据库
            if (checkBoxNeedDataBaseUpdate.Checked)
            {
                // Reached only when the program step did not return early, or was not selected.
                ShowMessage("升级数据库...");
                // getOsqlPath yields the registry Path value or an empty string, and the two are
                // joined with no separator. With the key missing, the result is just "sqlcmd.exe".
                string osqlpath = getOsqlPath() + "sqlcmd.exe";
                // 需要脚本的路径 
                string file = Path.Combine(Utilities.GetApplicationFolder(), "SqlScripts\\script.sql");
                // The branches below read the result three ways. Null means an exception-type
                // failure. A non-empty string is shown as the name of the database that failed. An
                // empty string means all selected databases upgraded.
                string result = Runner.UpgradeDatabase(txtUserID.Text, txtPaw.Text, txtServerName.Text, selectdatabase, file, Helpers.Utils.LogPath, osqlpath);
                if (result == null)
                {
                    MessageBox.Show("升级数据库异常，升级终止");
                    e.Result = false;
                    ShowMessage("");
                    return;
                }
                else if (result != "")
                {
                    MessageBox.Show(string.Format("升级过程已中止，升级数据库{0}失败!",result));
                    e.Result = false;
                    ShowMessage("");
                    return;
                }
                
                ShowMessage("");
            }                    
            ShowMessage("升级完成!");            
            e.Result = true;
        }
        /// <summary>
        /// Sets the pool found for the upgraded site, and the default for new pools, to run as
        /// LocalSystem. On IIS 7 and later that pool also gets Integrated pipeline mode and
        /// LoadUserProfile. It does nothing when no pool name was recorded.
        /// </summary>
        private void ExcuteInstalledConfig()
        {
            if (string.IsNullOrEmpty(applicationpoolName))
            {
                return;
            }
            try
            {
                //处理应用程序池
                Int32 major = 6;
                // The InetStp MajorVersion value chooses the API: below 7 uses the ADSI metabase,
                // and 7 or above uses Microsoft.Web.Administration. With the key absent, major
                // stays 6. With the key present but the value missing, it becomes -1. Both of
                // those cases take the metabase branch.
                RegistryKey IISRegKey = Registry.LocalMachine.OpenSubKey(@"software\microsoft\inetstp");
                if (IISRegKey != null)
                    major = Convert.ToInt32(IISRegKey.GetValue("majorversion", -1));

                if (major < 7)
                {
                    DirectoryEntry appPools = new DirectoryEntry("IIS://localhost/W3SVC/AppPools");
                    // In the metabase, AppPoolIdentityType 0 is LocalSystem. It is set on the
                    // AppPools container and on the pool of the upgraded site.
                    appPools.Properties["AppPoolIdentityType"][0] = 0;
                    foreach (DirectoryEntry childPools in appPools.Children)
                    {
                        // Pool names are compared case-insensitively through ToUpper on both
                        // sides.
                        if (childPools.Name.ToUpper() == applicationpoolName.ToUpper())
                        {
                            childPools.Properties["AppPoolIdentityType"][0] = 0;
                            childPools.CommitChanges();
                        }
                    }
                    appPools.CommitChanges();
                    appPools.Dispose();
                }
                else
                {
                    using (ServerManager iisManager = new ServerManager())
                    {
                        // Setting the defaults covers pools created later. The loop below
                        // sets the pool of the upgraded site.
                        iisManager.ApplicationPoolDefaults.ProcessModel.IdentityType =
                           ProcessModelIdentityType.LocalSystem;
                        for (int i = 0; i < iisManager.ApplicationPools.Count; i++)
                        {
                            if (iisManager.ApplicationPools[i].Name.ToUpper() == applicationpoolName.ToUpper())
                            {
                                iisManager.ApplicationPools[i].ProcessModel.IdentityType =
                                   ProcessModelIdentityType.LocalSystem;
                                iisManager.ApplicationPools[i].ManagedPipelineMode = ManagedPipelineMode.Integrated;
                                iisManager.ApplicationPools[i].ProcessModel.LoadUserProfile = true;
                            }
                        }
                        // One CommitChanges writes the default-identity change and the matched
                        // pool's settings together.
                        iisManager.CommitChanges();
                        iisManager.Dispose();
                    }
                }
            }
            catch(Exception ex){
                // A failure here only shows a message with the exception text. The worker's
                // e.Result is unaffected.
                MessageBox.Show("IIS应用程序池权限设置失败,请手动为其设置LocalSystem权限 " + ex.Message);
            }
        }

        /// <summary>
        /// Starts exe hidden with both output streams redirected, reads all of stdout and then all
        /// of stderr, and waits for exit. Any stderr text counts as failure even with a zero exit
        /// code. That failure, like a start failure, is reported in a message box and never
        /// rethrown.
        /// </summary>
        private static void RunExe(string exe, string args)
        {
            try
            {
                //文件已经释放
                ProcessStartInfo info = new ProcessStartInfo(exe, args);
                info.UseShellExecute = false; // 非托管形式
                info.CreateNoWindow = true;   // 不创建新窗口
                info.RedirectStandardError = true;
                info.RedirectStandardOutput = true;
                using (Process setup = Process.Start(info))
                {
                    // 【注意】省略“info.RedirectStandardOutput = true;”时，要注释下面这句
                    StreamReader reader = setup.StandardOutput;
                    //【注意】微软文档说ReadToEnd可能死锁，因此最好先输出到临时文件
                    // 但根据我在.Net 2.0上试验，暂时没有遇到这个问题
                    string output = reader.ReadToEnd();

                    reader = setup.StandardError;
                    string err = reader.ReadToEnd();

                    setup.WaitForExit();
                    if (!String.IsNullOrEmpty(err))
                    {
                        throw new System.Exception(string.Format("执行“{0} {1}”失败，结果：\n{2}\n\n 错误：{3}",
                            exe, args, output, err));
                    }
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show("执行" + exe + "：" + ex.Message + "\n" + ex.StackTrace);
            }

        }


        //DogForAld.exe
        private void ExcuteDogForAld()
        {
            // The tool path is wrapped in quotes so an install root containing spaces reaches
            // cmd.exe as one argument. ExeCommand handles its own exceptions and returns a bool,
            // which is ignored here.
            string txtPath = txtPrgramRootDir.Text + "\\SysTools";
            try
            {
                ExeCommand("\"" + txtPath + "\\DogForAld.exe\" -i -nomsg");
            }
            catch (System.Exception ex)
            {
                Utilities.ShowAlert(string.Format("运行DogForAld.exe失败，请手动运行", ex.Message));
            }
        }

        /// <summary>
        /// Runs on the UI thread. Success needs both no worker exception and a true result. The
        /// &amp;&amp; check on e.Error comes first, so e.Result is never read when the worker
        /// threw, which would otherwise raise.
        /// </summary>
        private void bgwWorder_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            bool successed = e.Error == null && (bool)e.Result;
            marquee1.Visible = false;
            marquee1.Stop();
            // On failure, Start and Back reappear so the user can go back or retry.
            btnStartUpgrade.Visible = !successed;
            _complete = true;
            btnPre.Visible = !successed;

            if(successed)
            {
                btnExit.Text = "升级完成"; 
            }

            //配置MemCacheD
            if (successed)
            {
                try { 
                    // On success only, SvrMgr.exe under PROGRAM\bin starts with -InstallMemCacheD
                    // without waiting. cryptClient.dll is then registered silently through
                    // regsvr32, but only if program files were upgraded. Any failure to start
                    // either process is swallowed.
                    Process process = new Process();
                    //将memcached作为服务安装
                    process.StartInfo.FileName = Path.Combine(txtPrgramRootDir.Text, "PROGRAM\\bin\\SvrMgr.exe");
                    process.StartInfo.Arguments = "-InstallMemCacheD";
                    process.Start();

                    if (checkBoxNeedProgramUpdate.Checked)
                    {
                        //注册动态链接库
                        Process.Start("regsvr32.exe", "\"" + Path.Combine(txtPrgramRootDir.Text, "PROGRAM\\bin\\cryptClient.dll") + "\" /s");
                    }
                }
                catch
                {
                    
                }
            }

            //删除过程文件
            string path = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName);
            // UninsetFiles.exe receives this process's id as its argument, and then DeleteFile
            // removes the temp folder. Both run whether the upgrade succeeded or failed.
            try
            {
                Process.Start(path + "\\UninsetFiles.exe", Process.GetCurrentProcess().Id.ToString());
            }
            catch (Exception ex)
            {
                Utilities.ShowAlert(string.Format("调用清理程序失败，请手动清理 {0} 目录", path));
            }
            DeleteFile();
        }

        private void bgwWorder_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
           
        }
        /// <summary>
        /// Sets the label and then sleeps the calling thread 200 ms, so each status stays readable.
        /// Both the worker and the UI thread call it.
        /// </summary>
        private void ShowMessage(string message)
        {
            lblMessage.Text = message;
            Thread.Sleep(200);
        }
        #endregion

        //复制文件
        private bool copyFile()
        {
            // First merges the installed demoAccount value into the package's System.config. It
            // then copies the package's program and SysTools trees over the install root through
            // FileHelper. Any exception is logged and shown as an alert, and the false result
            // makes the worker abort.
            ShowMessage("正在复制系统文件......");
            try
            {
                string appPath = Utilities.GetApplicationFolder();
                string programSorc = appPath + "\\program";
                string programDest = txtPrgramRootDir.Text + "\\program";
                string binDest = programDest + "\\bin";
                string sysToolsSorc = Utilities.GetApplicationFolder() + "\\SysTools";
                string sysToolsDest = txtPrgramRootDir.Text + "\\SysTools";

                SetWebConfig(programSorc, programDest);

                StringBuilder strLog = new StringBuilder(200);
                strLog.AppendFormat("programSorc:{0}\n", programSorc);
                strLog.AppendFormat("programDest:{0}\n", programDest);
                strLog.AppendFormat("binDest:{0}\n", binDest);
                strLog.AppendFormat("sysToolsSorc:{0}\n", sysToolsSorc);
                strLog.AppendFormat("sysToolsDest:{0}\n", sysToolsDest);
                FileHelper.CopyFileByType(programSorc, programDest, "*.*", true, true);
                FileHelper.CopyFileByType(sysToolsSorc, sysToolsDest, "*.*", true, true);
                return true;
            }
            catch (Exception ex)
            {
                Utils.WriteExceptionLog(ex);
                Utilities.ShowAlert(ex.Message);
                ShowMessage("");
                return false;
            }
        }
        /// <summary>
        /// Keeps the site's existing demoAccount setting across the upgrade. An add element matches
        /// only when its first attribute is key="demoAccount", and its value is taken from the
        /// second attribute. When the installed file has no such entry, the package's entry is set
        /// to "0". When no installed System.config exists, nothing changes.
        /// </summary>
        private void SetWebConfig(string programSorc, string programDest)
        {
            XmlDocument xd = new XmlDocument();

            if (File.Exists(programDest + "\\System.config"))
            {
                xd.Load(programDest + "\\System.config");
                XmlNodeList addList = xd.GetElementsByTagName("add");
                string demoAccount = "0";
                foreach (Object addElement in addList)
                {
                    XmlNode xn = (XmlNode)addElement;
                    if (xn.Attributes[0].Name != "key" || xn.Attributes[0].Value != "demoAccount")
                    {
                        continue;
                    }
                    demoAccount = xn.Attributes[1].Value;
                    break;
                }
                XmlDocument xds = new XmlDocument();
                xds.Load(programSorc + "\\System.config");
                XmlNodeList addLists = xds.GetElementsByTagName("add");
                foreach (Object addElement in addLists)
                {
                    XmlNode xn = (XmlNode)addElement;
                    if (xn.Attributes[0].Name != "key" || xn.Attributes[0].Value != "demoAccount")
                    {
                        continue;
                    }
                    xn.Attributes[1].Value = demoAccount;
                    break;
                }

                // Saves into the package folder, not the install folder. copyFile's later copy
                // then carries the merged file into the install root.
                xds.Save(programSorc + "\\System.config");
            }
        }
        /// <summary>
        /// Kills every process with the name, then polls every 200 ms until none remain. It returns
        /// false once the stopwatch's Seconds component exceeds 20, for example after 21 s of
        /// waiting. An exception from Kill, such as access denied, propagates to the caller.
        /// </summary>
        private bool TryKillProcess(string ProcessName)
        {
            bool result = true;
            System.Diagnostics.Process[] processes = Process.GetProcessesByName(ProcessName);
            foreach (Process process in processes)
            {
                process.Kill();
            }
            //用于计时
            Stopwatch sw = new Stopwatch();
            processes = null;
            processes = Process.GetProcessesByName(ProcessName);
            sw.Start();
            while ((processes != null) && (processes.Length != 0))
            {
                if (sw.Elapsed.Seconds > 20)
                {
                    result = false;
                    break;
                }
                processes = null;
                processes = Process.GetProcessesByName(ProcessName);
                Thread.Sleep(200);
            }
            sw.Stop();
            return result;
        }

        #region 强制删除文件
        //强制删除升级临时目录
        public void  DeleteFile()
        {
             // Recursively deletes a fixed temp folder on drive C when it exists. Failures such as
             // locked files are only written to the update log.
             string path = @"C:\FabrikamUpgrade";         //强制删除文件路径
             
            try
            {
                 if (Directory.Exists(path))
                   {
                     Directory.Delete(path,true);    //强制删除文件
                   }
               }

                 catch (Exception e)
                {
                    Utils.writeUpDateLog(e);
                }
        }

        #endregion

        //停止IIS
        private bool tryStopIis()
        {
            // Tries iisreset /RESTART /STOP first. If that does not exit with 0, it calls
            // Utilities.stopIis and reports success only when the iisadmin service reads Stopped.
            // An exception, including a missing iisadmin service, is logged and gives false.
            ShowMessage("正在停止IIS......");
            bool result = true;
            try
            {
                if (stopIis())
                {
                    Utils.WriteErrorLog("stopIis：true");
                    return true;
                }
                Utils.WriteErrorLog("stopIis：false");
                Utilities.stopIis();
                ServiceController s = new ServiceController("iisadmin");
                if (s.Status == ServiceControllerStatus.Stopped)
                {
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                Utils.WriteExceptionLog(ex);
                ShowMessage("");
                return false;
            }
        }

        private bool checkIISIsInstall()
        {
            // IIS counts as installed only when HKLM\SOFTWARE\Microsoft\InetStp exists and holds
            // at least one value. An empty key counts as not installed.
            RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\InetStp");
            if (key == null || key.ValueCount < 1)
            {
                return false;
            }
            return true;
        }
      
        private bool CheckSqlIsInstall()
        {
            // Scans the subkey names under HKLM\SOFTWARE\Microsoft for one containing both "SQL"
            // and "Server", with a case-sensitive match. For example, "Microsoft SQL Server"
            // matches but "Microsoft Sql Server" does not.
            string rootKey = "SOFTWARE\\Microsoft";

            RegistryKey r = Registry.LocalMachine;
            RegistryKey rr = r.OpenSubKey(rootKey);

            bool Installed = false;
            string[] sts;
            sts = rr.GetSubKeyNames();

            foreach (string keyname in sts)
            {
                if (keyname.Contains("SQL")&&keyname.Contains("Server") )
                {
                    Installed = true;
                    break;
                }
            }
            r.Close();
            rr.Close();

            return Installed;
        }
        private bool CreateVirtualDirectory(string directoryName)
        {
            // Runs ngalbenia.exe from the package's SysTools with -u, the quoted name and -version
            // V4.0.30319. Its stdout is echoed to the console, and only exit code 1 counts as
            // success.
            ShowMessage("更新虚拟目录...");
            try
            {
                Process process = new Process();
                process.StartInfo.FileName = Utilities.GetApplicationFolder() + "\\SysTools\\ngalbenia.exe";
                process.StartInfo.Arguments = "-u " + "\"" + directoryName + "\"" + " -version " + "V4.0.30319"; ;
                process.StartInfo.UseShellExecute = false;
                process.StartInfo.CreateNoWindow = true;
                process.StartInfo.RedirectStandardOutput = true;
                process.Start();
                string str = process.StandardOutput.ReadToEnd();
                process.WaitForExit();

                if (!string.IsNullOrEmpty(str))
                {
                    Console.WriteLine(str);
                }
                return process.ExitCode == 1;
            }
            catch (Exception ex)
            {
                Utils.WriteExceptionLog(ex);
                ShowMessage("");
                return false;
            }
           
        }

        private bool CreateVirtualDirectoryAgain(string directoryName)
        {
            // Same process call as CreateVirtualDirectory but without updating the status label.
            try
            {
                Process process = new Process();
                process.StartInfo.FileName = Utilities.GetApplicationFolder() + "\\SysTools\\ngalbenia.exe";
                process.StartInfo.Arguments ="-u "+"\"" + directoryName + "\""+" -version "+ "V4.0.30319";;
                process.StartInfo.UseShellExecute = false;
                process.StartInfo.CreateNoWindow = true;
                process.StartInfo.RedirectStandardOutput = true;
                process.Start();
                string str=process.StandardOutput.ReadToEnd();
                process.WaitForExit();

                if (!string.IsNullOrEmpty(str))
                {
                    Console.WriteLine(str);
                }
                return process.ExitCode == 1;
            }
            catch(Exception ex)
            {
                Utils.WriteExceptionLog(ex);
                ShowMessage("");
                return false;
            }
        }
        #region 自定义方法

        /// <summary>

        /// 启动IIS

        /// </summary>

        public bool restartIis()
        {
            // Runs iisreset /RESTART and checks HasExited once a second. The redirected stdout is
            // read only after the process ends. A non-zero exit shows a message and returns false.
            // If the process cannot be started, a plain iisreset is tried through ExeCommand and
            // its result is returned.
            int code;
            Process p = new Process();//new 一个Process对象

            string cmdFilePath = Environment.SystemDirectory + @"\iisreset.exe";//获取Iisreset.exe的目录，

            //如果执行 iisreset /restart /stop则是停止iss
            //执行 iisreset /start  启动iis 
            p.StartInfo.Arguments = "/RESTART";//这里是启动命令，

            p.StartInfo.FileName = cmdFilePath;//设置文件名  

            p.StartInfo.UseShellExecute = false;//是否使用操作系统shell启动

            p.StartInfo.RedirectStandardOutput = true;//接受来自调用程序的输出信息

            p.StartInfo.CreateNoWindow = true;

            try
            {
                p.Start();

                while (!p.HasExited)
                {
                    System.Threading.Thread.Sleep(1000);
                }

                Console.WriteLine(p.StandardOutput.ReadToEnd());

                p.WaitForExit();

                code = p.ExitCode;

                p.Close();
                if (code != 0)
                    MessageBox.Show("IIS 启动失败");
                if (code != 0)                    
                    return false;
                return true;

            }
            catch (Exception ex)
            {
                Utils.WriteExceptionLog(ex);
                if (ExeCommand("iisreset")) //以上启动不好用
                    return true;

               
                return false;
            }
        }

        /// <summary>

        /// 停止IIS

        /// </summary>

        public bool stopIis()
        {
            // Same pattern as restartIis but with /RESTART /STOP. A non-zero exit or any exception
            // returns false, and there is no fallback here.
            int code;
            Process p = new Process();//new 一个Process对象

            string cmdFilePath = Environment.SystemDirectory + @"\iisreset.exe";//获取Iisreset.exe的目录，

            //如果执行 iisreset /restart /stop则是停止iss
            //执行 iisreset /start  启动iis 
            p.StartInfo.Arguments = "/RESTART /STOP";//这里是停止命令，如果前面加"cmd /c"，则只显示等待，不执行任何动作

            p.StartInfo.FileName = cmdFilePath;//设置文件名 

            p.StartInfo.UseShellExecute = false;//是否使用操作系统shell启动

            p.StartInfo.RedirectStandardOutput = true;//接受来自调用程序的输出信息

            p.StartInfo.CreateNoWindow = true;

            try
            {
                p.Start();

                while (!p.HasExited)
                {
                    System.Threading.Thread.Sleep(1000);
                }

                Console.WriteLine(p.StandardOutput.ReadToEnd());

                p.WaitForExit();

                code = p.ExitCode;

                p.Close();

                if (code != 0)
                    return false;

                return true;

            }
            catch (Exception ex)
            {
                Utils.WriteExceptionLog(ex);
                return false;
            }
        }

        public bool Restartw3svc()
        {
            // A running w3svc is stopped and started again. Otherwise each pending, paused or
            // stopped state is driven towards Running. The final WaitForStatus has no timeout, so
            // this blocks until the service runs. An exception, such as a missing service, is
            // logged and gives false.
            try
            {
                ServiceController service = new ServiceController("w3svc");
                Utils.WriteErrorLog("w3svc.Status=" + service.Status);
                if (service.Status == ServiceControllerStatus.Running)
                {
                    service.Stop();
                    service.WaitForStatus(ServiceControllerStatus.Stopped);
                    Utils.WriteErrorLog("stop w3svc.Status=" + service.Status);
                    service.Start();
                    service.WaitForStatus(ServiceControllerStatus.Running);
                    Utils.WriteErrorLog("stop w3svc.Status=" + service.Status);
                }

                if (service.Status == ServiceControllerStatus.PausePending)
                {
                    service.WaitForStatus(ServiceControllerStatus.Paused);
                    service.Start();
                }
                else if (service.Status == ServiceControllerStatus.StartPending
                    || service.Status == ServiceControllerStatus.ContinuePending)
                {
                    service.WaitForStatus(ServiceControllerStatus.Running);
                }
                else if (service.Status == ServiceControllerStatus.StopPending)
                {
                    service.WaitForStatus(ServiceControllerStatus.Stopped);
                    service.Start();
                }
                else if (service.Status == ServiceControllerStatus.Paused
                    || service.Status == ServiceControllerStatus.Stopped)
                {
                    service.Start();
                    service.WaitForStatus(ServiceControllerStatus.Running);
                }
                service.WaitForStatus(ServiceControllerStatus.Running);
                Utils.WriteErrorLog("w3svc.Status=" + service.Status);
                return true;
            }
            catch (Exception ex)
            {
                Utils.WriteErrorLog("重启w3svc异常");
                Utils.WriteExceptionLog(ex);
                return false;
            }
        }

       

        public void StartSite()
        {
            // Invokes Start on metabase site 1 from a new thread named after the current
            // millisecond, and returns without waiting. An exception on that thread is not caught
            // by this method.
            Thread th = new Thread(() =>
            {
                DirectoryEntry VirtualDir = new DirectoryEntry("IIS://localhost/w3svc/1");
                VirtualDir.Invoke("Start", new Object[] { });
                Utils.WriteErrorLog("VirtualDir.Invoke(Start)");
            }
            );
            th.Name = System.DateTime.Now.Millisecond.ToString();
            th.Start();
        }

        #region  执行cmd命令

        public bool ExeCommand(string commandText)
        {
            // Writes the command and then exit to cmd.exe's standard input and reads stdout to the
            // end. Success means cmd.exe's own exit code is 0. A start failure is logged and
            // leaves the result false.
            Process proc = new Process();

            proc.StartInfo.FileName = "cmd.exe";

            proc.StartInfo.UseShellExecute = false;

            proc.StartInfo.RedirectStandardInput = true;

            proc.StartInfo.RedirectStandardOutput = true;

            proc.StartInfo.RedirectStandardError = true;

            proc.StartInfo.CreateNoWindow = true;

            string strOutput = null;

            bool isSuccess = false;

            try
            {

                proc.Start();

                proc.StandardInput.WriteLine(commandText);

                proc.StandardInput.WriteLine("exit");

                strOutput = proc.StandardOutput.ReadToEnd();

                proc.WaitForExit();

                isSuccess = proc.ExitCode == 0 ? true : false;

                proc.Close();
            }
            catch (Exception ex)
            {
                Utils.WriteErrorLog("执行命令" + commandText + "失败");
                Utils.WriteExceptionLog(ex);
            }
            return isSuccess;
        }

        #endregion
      
        private string getOsqlPath()
        {
            // Reads the Path value of the ClientSetup key under the "100" SQL Server tools subkey.
            // It returns an empty string when the key is absent.
            string key = @"SOFTWARE\Microsoft\Microsoft SQL Server\100\Tools\ClientSetup";
            RegistryKey r = Registry.LocalMachine;
            RegistryKey rr = r.OpenSubKey(key);
            if (rr == null) return "";
            object v = rr.GetValue(@"Path", "");

            if (v == null) return "";
            return v.ToString();
        }

        public static void Copy(string source, string dest)
        {
            // Recursively copies source into dest: each subdirectory is created under dest and
            // copied into, and then each file is copied with overwrite. A file is skipped when a
            // directory of the same name already exists at the target.
            DirectoryInfo dir = new DirectoryInfo(source);

            // Get the subdirectories for the specified directory.
            DirectoryInfo[] dirs = dir.GetDirectories();

            for (int i = 0; i < dirs.Length; i++)
            {
                string temp = Path.Combine(dest, dirs[i].Name);
                

                // If the destination directory doesn't exist, create it.
                Directory.CreateDirectory(temp);

                if (File.Exists(dirs[i].FullName))
                {
                }
                else

                    Copy(dirs[i].FullName, temp);

               
            }


            // Get the files in the directory and copy them to the new location.
            FileInfo[] files = dir.GetFiles();
            for (int i = 0; i < files.Length; i++)
            {
                string temp = Path.Combine(dest, files[i].Name);
                if (Directory.Exists(temp))                  //目标位置已有同名目录时跳过
                {
                }
                else
                    File.Copy(files[i].FullName, temp, true);


               
            }
           
        }
        #endregion

        //选择程序安装目录
        private void btnBrowserPath_Click(object sender, EventArgs e)
        {
            // Each new dialog starts with an empty SelectedPath, so cancelling clears the path
            // box.
            FolderBrowserDialog fbd = new FolderBrowserDialog();
            fbd.ShowNewFolderButton = false;
            fbd.ShowDialog();
            txtPrgramRootDir.Text = fbd.SelectedPath;           
        }
        /// <summary>
        /// Advances according to which step panel is visible, checking them front to back. Step one
        /// validates through firstSetup and hides itself. Step two tests the login and the server
        /// version, then refreshes the list. Step three collects the checked databases and asks for
        /// confirmations before showing Start. Each step returns without advancing when its check
        /// fails.
        /// </summary>
        private void btnNext_Click(object sender, EventArgs e)
        {
            //如果显示的是第一个面板
            if (groupBoxSelectPath.Visible)
            {
                //1.检查输入
                //2.检查路径,如果没问题则检查环境
                if (!firstSetup())
                    return;
                //3.如果只是升级程序而不是数据库,则输入完路径后直接安第下一步,完成
                groupBoxSelectPath.Visible = false;

                // With the database box unchecked, its CheckedChanged handler has already hidden
                // the credential and list panels. Hiding step one therefore leaves
                // groupBoxProgress showing, so Start is offered at once.
                if (!checkBoxNeedDataBaseUpdate.Checked)
                {
                    btnStartUpgrade.Visible = true;
                    btnNext.Visible = false;
                    btnExit.Visible = true;
                    //设置开始升级按钮焦点
                    btnStartUpgrade.Focus();
                }
                else
                    txtServerName.Focus();
                btnPre.Visible = true;

                // A stored connection string skips the credentials step, because the constructor
                // already filled the database list.
                if (InitProduceInfo.GetConnerctionStr() != "")
                    groupBoxServerInfo.Visible = false;
            }
            else if(groupBoxServerInfo.Visible)
            {
                //1.输入检查
                //2.连接检查
                //3.版本号检查
                //必须以上都OK才到下一步
                if (!tryconnectdatebase())
                    return;
                // InitProduceInfo.connectionStr was set just above by tryconnectdatebase.
                if (!InitProduceInfo.CheckSqlServerVersion(InitProduceInfo.connectionStr))
                    return;
                // The panel advances even if DatabaseChoice throws. The exception still propagates
                // out of the click handler after the finally block runs.
                try{
                    //数据库列表刷新
                    DatabaseChoice();
                }
                finally{
                    //输入检查通过后显示数据库列表
                    groupBoxServerInfo.Visible = false;
                    //显示上一步按钮
                    btnPre.Visible = true;
                }
            }
            else if (groupBoxDatabaseList.Visible)
            {
                //1.检查选项
                //2.取得选中数据库
                selectdatabase.Clear();
                // Both collections are rebuilt on each click, so moving back and forward does not
                // add duplicates.
                checknewdb = string.Empty;
                
                string txtCompanyNo = string.Empty;
                string txtCompanyName = string.Empty;
                string newversion = InitProduceInfo.newversion;

                string ztcode = string.Empty;
                string ztname = string.Empty;
                string version = string.Empty;


                foreach (ListViewItem li in listView1.Items)
                {
                    if (li.Checked)
                    {
                        // SubItems[0] holds the database name and SubItems[3] the version, in the
                        // column order DatabaseChoice uses to fill rows.
                        selectdatabase.Add(li.SubItems[0].Text);
                        if(li.SubItems[3].Text==InitProduceInfo.newdbversion)
                            checknewdb = checknewdb+ "【" + li.SubItems[0].Text +"】";
                    }
                }
                string errormessage = string.Empty;
                if(errormessage.Length > 0)
                {
                    MessageBox.Show(errormessage, "提示");
                    return;
                }
                if (selectdatabase.Count == 0)
                {
                    MessageBox.Show("请选择要升级的数据库！", "提示：");
                    return;
                }
                if (checknewdb.Length > 0)
                {
                    // Cancel returns to the list for a new choice, and OK continues.
                    if (System.Windows.Forms.MessageBox.Show(string.Format("数据库{0}已经是最新版本,请确认是否继续升级？\n【确定】继续升级 【取消】重新选择数据库", checknewdb), "提示", MessageBoxButtons.OKCancel).ToString() == "Cancel")
                        return;
                }
                
                // Cancel here quits the whole program through btnExit_Click, not just this step.
                if (System.Windows.Forms.MessageBox.Show("    请确认您已经备份好了您的数据库，数据库升级后不能回退！\n点击【确认】升级系统，点击【取消】退出升级程序。", "系统提示", MessageBoxButtons.OKCancel).ToString() == "Cancel")
                {
                    btnExit_Click(null,null);
                    return;
                }

                //3.将数据库选中列表移除，该变构造开始界面
                groupBoxDatabaseList.Visible = false;
                //4.将开始升级那个面板显现出来
                btnStartUpgrade.Visible = true;
                btnPre.Visible = true;
                
                btnNext.Visible = false;
                btnExit.Visible = true;
                //5.设置开始升级按钮焦点
                btnStartUpgrade.Focus();
            }

        }
        /// <summary>
        /// Looks for PackList.XML in the working directory, then next to the executable. It joins
        /// the inner text of every packlist element with commas, so elements A and B give "A,B".
        /// Load throws when neither file exists.
        /// </summary>
        public string getXmlValue()
        {
            string xmlpath = Path.Combine(System.Environment.CurrentDirectory, @"PackList.XML");
            if (!System.IO.File.Exists(xmlpath))
                xmlpath = System.Windows.Forms.Application.StartupPath+ @"\PackList.XML";
            Utils.WriteErrorLog("PackList.XML path:"+ xmlpath);
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(xmlpath);
            XmlNodeList xmlNo = xmlDoc.GetElementsByTagName("packlist");
            string packList = "";
            foreach (XmlElement xmlElement in xmlNo)
            {
                packList += packList == "" ? xmlElement.InnerText : "," + xmlElement.InnerText;

               
            }
            return packList;
        }

        /// <summary>
        /// Returns, comma-joined and in their original order, the entries of the first list that
        /// have no exact, case-sensitive match in the second. For example, "a,b,c" against "b"
        /// gives "a,c". An empty first list gives an empty result, and duplicates are kept.
        /// </summary>
        public string notInPackList(string checkpackliststr, string updatepackliststr)
        {
            string noUpgrade = string.Empty;
            if (checkpackliststr != "")
            {

                string[] checkPackList = checkpackliststr.Split(',');
                string[] updatePackList = updatepackliststr.Split(',');
                foreach (string pack in checkPackList)
                {
                    bool isSame = false;
                    foreach (string rpack in updatePackList)
                    {
                        if (pack == rpack)
                        {
                            isSame = true;
                            break;
                        }
                    }
                    if (!isSame)
                    {
                        noUpgrade += noUpgrade == "" ? pack : "," + pack;
                    }

                }
            }
            return noUpgrade;
        }
        /// <summary>
        /// Requires a server and a user name; the password may be empty. It builds a SQL-login
        /// connection string and opens master to test it. On success the values go into
        /// InitProduceInfo's static fields, which the version check and DatabaseChoice then read.
        /// Any exception shows one generic failure message and returns false.
        /// </summary>
        private bool tryconnectdatebase()
        {
            try{
                if (string.Empty == txtServerName.Text)
                {
                    MessageBox.Show("请输入服务器！", "提示：");
                     txtServerName.Focus();
                    return false;
                }

                if (string.Empty == this.txtUserID.Text)
                {
                    MessageBox.Show("请输入用户名！", "提示：");
                    this.txtUserID.Focus();
                    return false;
                }
                SqlConnection sqlconn;
                //服务器+用户名+密码
                SqlConnectionStringBuilder connBuilder = new SqlConnectionStringBuilder();
                connBuilder.DataSource = txtServerName.Text;
                connBuilder.UserID = txtUserID.Text;
                connBuilder.Password = txtPaw.Text;
                string connstr = connBuilder.ConnectionString;
                
                //连接数据库,不行则不能下一步
                sqlconn = new SqlConnection(connstr + ";database=master");
                sqlconn.Open();
                if (sqlconn == null)
                {
                    this.txtPaw.Focus();
                    sqlconn.Close();
                    return false;
                }
                sqlconn.Close();
                //全局静态类赋值
                InitProduceInfo.server = txtServerName.Text;
                InitProduceInfo.uid = txtUserID.Text;
                InitProduceInfo.pwd = txtPaw.Text;
                InitProduceInfo.connectionStr = connstr;
                return true;
            }
            catch{
                MessageBox.Show("由于以下原因，数据库连接失败：\n\t1.数据库服务还没有启动，请稍后尝试\n\t2.输入的数据库相关信息有误,请录入正确的连接信息", "连接失败：");
                return false;
            }
        }

        /// <summary>
        /// Walks back according to the visible panel. From the list step, a stored connection
        /// string returns to step one. Otherwise it returns to the credentials step and clears the
        /// list, because DatabaseChoice appends rows.
        /// </summary>
        private void btnPre_Click(object sender, EventArgs e)
        {
            //定位页面，如果在第二个面板，去点上一步则显示第一个面板
            if (groupBoxServerInfo.Visible)
            {
                groupBoxSelectPath.Visible = true;
                btnPre.Visible = false;
               
            }
            else if (groupBoxDatabaseList.Visible)
            {
                if (InitProduceInfo.GetConnerctionStr() != "")
                {
                    groupBoxSelectPath.Visible = true;
                    btnPre.Visible = false;
                }
                else
                {
                    groupBoxServerInfo.Visible = true;
                    listView1.Items.Clear();
                }
            }
            //如果在开始升级的面板，去点上一步则显示第2或3个面板
            if (groupBoxProgress.Visible)
            {
                // groupBoxProgress is never hidden in this form, so this block runs on every Back
                // click. It hides Start and shows Next again whichever step was left.
                if (checkBoxNeedDataBaseUpdate.Checked)
                {
                    groupBoxDatabaseList.Visible = true;
                }
                else
                {
                    groupBoxSelectPath.Visible = true;
                    btnPre.Visible = false;
                }

                btnStartUpgrade.Visible = false;
                btnNext.Visible = true;
            }
        }
        /// <summary>
        /// Requires at least one upgrade type. The program option needs IIS plus a non-empty,
        /// existing root folder that holds a Program subfolder. The database option needs a SQL
        /// Server registry entry on this machine.
        /// </summary>
        private bool firstSetup()
        {
            //如果两个都没打勾就提示请选择升级类型
            if (!(checkBoxNeedProgramUpdate.Checked || checkBoxNeedDataBaseUpdate.Checked))
            {
                MessageBox.Show("请选择升级方式！", "提示");
                return false;
            }
          

            //IIS有没有被安装
            if (!checkIISIsInstall() && checkBoxNeedProgramUpdate.Checked)
            {
                MessageBox.Show("本机上没有IIS，请确认！", "提示;");
                return false;
            }

            //路径是否为空
            if (checkBoxNeedProgramUpdate.Checked)
            {
                string programDir = txtPrgramRootDir.Text;
                string sourcepath = Path.Combine(programDir, "Program");
                if (programDir == string.Empty)
                {
                    MessageBox.Show("请选择程序的安装目录！", "提示");
                    return false;
                }

                if (!Directory.Exists(programDir))
                {
                    MessageBox.Show("指定的程序安装目录不存在！", "目录选择错误");
                    return false;
                }

                if (!Directory.Exists(sourcepath))
                {
                    MessageBox.Show("你指定的目录并非正确的软件安装目录，请重新指定！", "目录选择错误");
                    return false;
                }
            }
           

            //是否安装sqlserver
            if (!CheckSqlIsInstall() && checkBoxNeedDataBaseUpdate.Checked)
            {
                MessageBox.Show("本机上没有安装数据库，请确认！", "提示;");
                return false;
            }

            return true;
        }
        
        private bool CheckSqlServerVersion()
        {
            // Reads @@VERSION from master and parses the four characters starting at index 21 as a
            // number, rejecting values below 2008. int.Parse throws when those characters are not
            // digits, and Substring throws when the text is shorter than 25 characters.
            SqlConnection sqlconn;
            sqlconn = new SqlConnection(InitProduceInfo.connectionStr + ";database=master");
            sqlconn.Open();
            SqlCommand sqlComm = new SqlCommand("select @@VERSION", sqlconn);

            SqlDataReader sqldr = sqlComm.ExecuteReader();
            sqldr.Read();
            string version = sqldr.GetString(0);
            //截取version里的第22~25位
            version = version.Substring(21, 4);
            if (int.Parse(version) < 2008)
            {
                MessageBox.Show("数据库版本低于sql server 2008", "数据库版本错误：");
                sqldr.Close();
                return false;
            }
            else
            {
                sqldr.Close();
                //管理的连接线程关闭
                sqlconn.Close();
                return true;
            }
            
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {            
            // While _complete is false, OK exits the application and Cancel keeps the form open.
            // After the worker completes, closing goes ahead with no prompt.
            if (!this._complete)
            {
                if (MessageBox.Show("升级程序正在进行中，关闭程序将升级失败！\n是否继续", "警告", 
                                    MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.OK)
                {
                    Application.Exit();
                }
                else
                {
                    e.Cancel = true;
                }
            }

        }

        private static void DelFile()
        {
        }

        private void checkBoxNeedProgramUpdate_CheckedChanged(object sender, EventArgs e)
        {
            // Unchecking empties and disables the root path box and its Browse button.
            if (checkBoxNeedProgramUpdate.Checked)
            {
                txtPrgramRootDir.Enabled = true;
                btnBrowserPath.Enabled = true;
            }
            else
            {
                txtPrgramRootDir.Text = "";
                txtPrgramRootDir.Enabled = false;
                btnBrowserPath.Enabled = false;
            }
        }

        private void checkBoxNeedDataBaseUpdate_CheckedChanged(object sender, EventArgs e)
        {
            // Shows or hides both database panels along with the box. Unchecking it is what lets
            // step one lead straight to the progress panel.
            groupBoxServerInfo.Visible = checkBoxNeedDataBaseUpdate.Checked;
            groupBoxDatabaseList.Visible = checkBoxNeedDataBaseUpdate.Checked;
        }
        private void DatabaseChoice()
        {
            // Lists user databases from master, skipping the four system databases and any name
            // containing ReportServer. It then opens each one and checks for a d9ztinfo user table
            // and, through JudgeBaseInfo, an upgradable version. Each qualifying database adds one
            // row per record of the table named by dbnowtablename. An error on one database is
            // swallowed and the loop moves on.
            SqlConnection sqlconn;
            //连接master库
            sqlconn = new SqlConnection(InitProduceInfo.connectionStr + ";database=master");
            sqlconn.Open();
            //获得数据库所有数据库名
            databaselist.Clear();
            SqlCommand sqlComm = new SqlCommand("select name from master.dbo.sysdatabases where name not in ('master','tempdb','model','msdb') AND name not like '%ReportServer%' ", sqlconn);

            SqlDataReader sqlread = sqlComm.ExecuteReader();

            while (sqlread.Read())
            {
                databaselist.Add(sqlread[0].ToString());
            }
            sqlread.Close();


            bool isTable = true;
            //遍例数据库看其是否含有数据库D9ztinfo表
            for (int i = 0; i < databaselist.Count; i++)
            {
                try
                {
                    sqlconn = new SqlConnection(InitProduceInfo.connectionStr + ";database=" + databaselist[i]);
                    sqlconn.Open();
                    //执行查找命令
                    sqlComm = new SqlCommand(@"IF  EXISTS(select * from dbo.sysobjects where id = object_id(N'[dbo].[d9ztinfo]') and OBJECTPROPERTY(id, N'IsUserTable') = 1) SELECT 1 else select 0", sqlconn);
                    sqlread = sqlComm.ExecuteReader();
                    sqlread.Read();
                    // The flag is inverted: isTable is true when the table is missing, so !isTable
                    // means the table exists.
                    isTable = !(sqlread[0].ToString() == "1");
                    sqlread.Close();
                    if (!isTable)
                        {
                            if (JudgeBaseInfo(sqlconn))
                            {
                                // The table name is formatted into the SQL text, because
                                // identifiers cannot be parameters. The database name comes back
                                // through @dbase, so every row carries it in the first column.
                                sqlComm = new SqlCommand(string.Format(@"
                                select  @dbase as dbase,
                                        zt.ztcode,
                                        zt.ztname,
                                       zt.version  
                                from   {0} zt     
                             
                 ", dbnowtablename), sqlconn);
                                sqlComm.Parameters.AddWithValue("@dbase", databaselist[i]);

                                sqlread = sqlComm.ExecuteReader();
                                while (sqlread.Read())
                                {
                                    ListViewItem li = new ListViewItem(sqlread[0].ToString());
                                    li.SubItems.Add(sqlread[1].ToString());
                                    li.SubItems.Add(sqlread[2].ToString());
                                    li.SubItems.Add(sqlread[3].ToString());
                                    this.listView1.Items.Add(li);
                                }
                                sqlread.Close();
                            }
                        }
                }
                catch
                {

                }
            }
        }
       /// <summary>
        ///判断是否是初始库
        /// </summary>
        /// <param name="con"></param>
        /// <returns></returns>
        private static bool JudgeBaseInfo(System.Data.SqlClient.SqlConnection con)
        {
            // First checks that the user table named by InitProduceInfo.dbtablename exists, then
            // reads version from the first row of D9ztinfo. Only an exact match with an entry of
            // InitProduceInfo.version returns true and sets dbnowtablename. A missing table, no
            // rows, or no match all give false.
            SqlCommand comm = con.CreateCommand();
            SqlDataReader dr;
            comm.CommandText = string.Format(@"if exists (select * from dbo.sysobjects where id = object_id(N'[dbo].[{0}]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)SELECT 1 else select 0 ",InitProduceInfo.dbtablename);
            dr = comm.ExecuteReader();
            dr.Read();
            if (dr[0].ToString() != "1")
            {
                dr.Close();
                return false;
            }
            dr.Close();
            comm.CommandText = @"select version from D9ztinfo";
            dr = comm.ExecuteReader();
            //检查版本是否在可升级的版本列表中
            if (dr.Read())
            {
                string v = dr.GetString(0);
                bool isOriginal = false;
                foreach (string s in InitProduceInfo.version)
                {
                    if (v == s)
                    {
                        dbnowtablename = InitProduceInfo.dbtablename;
                        isOriginal = true;
                        dr.Close();
                        return true;
                    }
                }
                if (!isOriginal)
                {
                    dr.Close();
                    return false;
                }
            }
            else
            {
                dr.Close();
                return false;
            }

            return false;
        }

        private void btnExit_Click(object sender, EventArgs e)
        {           
            // Application.Exit raises FormClosing, so before completion OnFormClosing still asks
            // for confirmation, and Cancel there stops the exit.
            DelFile();
            Application.Exit();
        }

        private void button4_Click(object sender, EventArgs e)
        {           
            DelFile();
            Application.Exit();
            this.Close();
        }

        private void btnStartUpgrade_Click(object sender, EventArgs e)
        {
            // Start is hidden before RunWorkerAsync so it cannot be clicked again while the worker
            // runs. _complete is reset so that closing prompts during the run.
            btnStartUpgrade.Visible = false;
            this._complete = false;
            btnPre.Visible = false;
            marquee1.Visible = true;
            marquee1.Start();
            bgwWorder.RunWorkerAsync();
        }

        //注册动态链接库
        private bool RegisterDog(string dllpath)
        {
            // Runs regsvr32 /s on the given path under the install root and waits for it to
            // finish. It returns true in every case, even when the process cannot start.
            string txtPath = txtPrgramRootDir.Text;
            string path = Path.Combine(txtPath, dllpath);
            try
            {
                Process process = new Process();
                process.StartInfo.FileName = "regsvr32";
                process.StartInfo.Arguments = string.Format("/s \"{0}\"", path);
                process.StartInfo.UseShellExecute = false;
                process.StartInfo.CreateNoWindow = true;
                process.StartInfo.RedirectStandardOutput = true;
                process.Start();
                process.WaitForExit();
                return true;
            }
            catch
            {
               return true;
            }
        }

        private void checkBox1_CheckedChanged(object sender, EventArgs e)
        {
            //如果账套列表为空则表示全未勾中
            if (listView1.Items == null || listView1.Items.Count == 0)
                return;
            bool isCheck = checkBox1.Checked;
            if (isCheck)
            {
                foreach (ListViewItem li in listView1.Items)
                {
                    if (!li.Checked)
                    {
                        li.Checked = true;
                    }
                }
            }
            else
            {
                foreach (ListViewItem li in listView1.Items)
                {
                    if (li.Checked)
                    {
                        li.Checked = false;
                    }
                }
            }
        }

        private void listView1_ItemChecked(object sender, ItemCheckedEventArgs e)
        {
        }


        private IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Both upgrade checkboxes start checked, so the full path, credentials and list route is
        /// the default. btnStartUpgrade and btnNext share one location, and the code keeps only one
        /// of them visible at a time.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmMain));
            this.panel1 = new System.Windows.Forms.Panel();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.groupBoxSelectPath = new System.Windows.Forms.Panel();
            this.programurl = new System.Windows.Forms.TextBox();
            this.labURL = new System.Windows.Forms.Label();
            this.btnBrowserPath = new System.Windows.Forms.Button();
            this.label6 = new System.Windows.Forms.Label();
            this.checkBoxNeedDataBaseUpdate = new System.Windows.Forms.CheckBox();
            this.checkBoxNeedProgramUpdate = new System.Windows.Forms.CheckBox();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.txtPrgramRootDir = new System.Windows.Forms.TextBox();
            this.groupBoxDatabaseList = new System.Windows.Forms.Panel();
            this.checkBox1 = new System.Windows.Forms.CheckBox();
            this.listView1 = new System.Windows.Forms.ListView();
            this.ColumnHeader0 = new System.Windows.Forms.ColumnHeader();
            this.ColumnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.ColumnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.label7 = new System.Windows.Forms.Label();
            this.groupBoxServerInfo = new System.Windows.Forms.Panel();
            this.groupBox31 = new System.Windows.Forms.GroupBox();
            this.label9 = new System.Windows.Forms.Label();
            this.txtServerName = new System.Windows.Forms.TextBox();
            this.label11 = new System.Windows.Forms.Label();
            this.label12 = new System.Windows.Forms.Label();
            this.txtUserID = new System.Windows.Forms.TextBox();
            this.txtPaw = new System.Windows.Forms.TextBox();
            this.groupBoxProgress = new System.Windows.Forms.Panel();
            this.marquee1 = new ElreRia.UpgradePackage.Marquee();
            this.lblMessage = new ElreRia.UpgradePackage.MessageLabel();
            this.label3 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.btnStartUpgrade = new System.Windows.Forms.Button();
            this.btnPre = new System.Windows.Forms.Button();
            this.btnExit = new System.Windows.Forms.Button();
            this.btnNext = new System.Windows.Forms.Button();
            this.bgwWorder = new System.ComponentModel.BackgroundWorker();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.groupBoxSelectPath.SuspendLayout();
            this.groupBoxDatabaseList.SuspendLayout();
            this.groupBoxServerInfo.SuspendLayout();
            this.groupBox31.SuspendLayout();
            this.groupBoxProgress.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.pictureBox1);
            this.panel1.Location = new System.Drawing.Point(4, 5);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(162, 289);
            this.panel1.TabIndex = 0;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = global::ElreRia.UpgradePackage.Properties.Resources.d1;
            this.pictureBox1.InitialImage = null;
            this.pictureBox1.Location = new System.Drawing.Point(0, 0);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(163, 289);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBox1.TabIndex = 0;
            this.pictureBox1.TabStop = false;
            // 
            // groupBoxSelectPath
            // 
            this.groupBoxSelectPath.Controls.Add(this.programurl);
            this.groupBoxSelectPath.Controls.Add(this.labURL);
            this.groupBoxSelectPath.Controls.Add(this.btnBrowserPath);
            this.groupBoxSelectPath.Controls.Add(this.label6);
            this.groupBoxSelectPath.Controls.Add(this.checkBoxNeedDataBaseUpdate);
            this.groupBoxSelectPath.Controls.Add(this.checkBoxNeedProgramUpdate);
            this.groupBoxSelectPath.Controls.Add(this.label4);
            this.groupBoxSelectPath.Controls.Add(this.label5);
            this.groupBoxSelectPath.Controls.Add(this.txtPrgramRootDir);
            this.groupBoxSelectPath.Location = new System.Drawing.Point(167, 6);
            this.groupBoxSelectPath.Name = "groupBoxSelectPath";
            this.groupBoxSelectPath.Size = new System.Drawing.Size(350, 289);
            this.groupBoxSelectPath.TabIndex = 1;
            this.groupBoxSelectPath.TabStop = true;
            // 
            // programurl
            // 
            this.programurl.Location = new System.Drawing.Point(24, 247);
            this.programurl.Name = "programurl";
            this.programurl.Size = new System.Drawing.Size(258, 21);
            this.programurl.TabIndex = 22;
            this.programurl.Text = "http://127.0.0.1/";
            // 
            // labURL
            // 
            this.labURL.AutoSize = true;
            this.labURL.Font = new System.Drawing.Font("宋体", 9F);
            this.labURL.Location = new System.Drawing.Point(24, 225);
            this.labURL.Name = "labURL";
            this.labURL.Size = new System.Drawing.Size(215, 12);
            this.labURL.TabIndex = 21;
            this.labURL.Text = "请输入程序地址（如http://127.0.0.1/";
            // 
            // btnBrowserPath
            // 
            this.btnBrowserPath.Location = new System.Drawing.Point(290, 190);
            this.btnBrowserPath.Name = "btnBrowserPath";
            this.btnBrowserPath.Size = new System.Drawing.Size(46, 23);
            this.btnBrowserPath.TabIndex = 20;
            this.btnBrowserPath.Text = "浏 览";
            this.btnBrowserPath.UseVisualStyleBackColor = true;
            this.btnBrowserPath.Click += new System.EventHandler(this.btnBrowserPath_Click);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(21, 96);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(305, 12);
            this.label6.TabIndex = 19;
            this.label6.Text = "（如果程序和数据库不在同一台服务器，可以分别执行）";
            // 
            // checkBoxNeedDataBaseUpdate
            // 
            this.checkBoxNeedDataBaseUpdate.AutoSize = true;
            this.checkBoxNeedDataBaseUpdate.Checked = true;
            this.checkBoxNeedDataBaseUpdate.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxNeedDataBaseUpdate.Location = new System.Drawing.Point(30, 69);
            this.checkBoxNeedDataBaseUpdate.Name = "checkBoxNeedDataBaseUpdate";
            this.checkBoxNeedDataBaseUpdate.Size = new System.Drawing.Size(84, 16);
            this.checkBoxNeedDataBaseUpdate.TabIndex = 18;
            this.checkBoxNeedDataBaseUpdate.Text = "升级数据库";
            this.checkBoxNeedDataBaseUpdate.UseVisualStyleBackColor = true;
            this.checkBoxNeedDataBaseUpdate.CheckedChanged += new System.EventHandler(this.checkBoxNeedDataBaseUpdate_CheckedChanged);
            // 
            // checkBoxNeedProgramUpdate
            // 
            this.checkBoxNeedProgramUpdate.AutoSize = true;
            this.checkBoxNeedProgramUpdate.Checked = true;
            this.checkBoxNeedProgramUpdate.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxNeedProgramUpdate.Location = new System.Drawing.Point(30, 44);
            this.checkBoxNeedProgramUpdate.Name = "checkBoxNeedProgramUpdate";
            this.checkBoxNeedProgramUpdate.Size = new System.Drawing.Size(72, 16);
            this.checkBoxNeedProgramUpdate.TabIndex = 17;
            this.checkBoxNeedProgramUpdate.Text = "升级程序";
            this.checkBoxNeedProgramUpdate.UseVisualStyleBackColor = true;
            this.checkBoxNeedProgramUpdate.CheckedChanged += new System.EventHandler(this.checkBoxNeedProgramUpdate_CheckedChanged);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Font = new System.Drawing.Font("宋体", 9F);
            this.label4.Location = new System.Drawing.Point(23, 167);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(269, 12);
            this.label4.TabIndex = 16;
            this.label4.Text = "请输入或选择安装程序的根目录（如 C:\\D9ERP）:";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Font = new System.Drawing.Font("宋体", 9F);
            this.label5.Location = new System.Drawing.Point(28, 18);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(101, 12);
            this.label5.TabIndex = 15;
            this.label5.Text = "请选择升级方式：";
            // 
            // txtPrgramRootDir
            // 
            this.txtPrgramRootDir.Location = new System.Drawing.Point(26, 192);
            this.txtPrgramRootDir.Name = "txtPrgramRootDir";
            this.txtPrgramRootDir.Size = new System.Drawing.Size(258, 21);
            this.txtPrgramRootDir.TabIndex = 13;
            // 
            // groupBoxDatabaseList
            // 
            this.groupBoxDatabaseList.Controls.Add(this.checkBox1);
            this.groupBoxDatabaseList.Controls.Add(this.listView1);
            this.groupBoxDatabaseList.Controls.Add(this.label7);
            this.groupBoxDatabaseList.Location = new System.Drawing.Point(168, 6);
            this.groupBoxDatabaseList.Name = "groupBoxDatabaseList";
            this.groupBoxDatabaseList.Size = new System.Drawing.Size(350, 289);
            this.groupBoxDatabaseList.TabIndex = 21;
            // 
            // checkBox1
            // 
            this.checkBox1.AutoSize = true;
            this.checkBox1.Location = new System.Drawing.Point(24, 269);
            this.checkBox1.Name = "checkBox1";
            this.checkBox1.Size = new System.Drawing.Size(72, 16);
            this.checkBox1.TabIndex = 27;
            this.checkBox1.Text = "全部选中";
            this.checkBox1.UseVisualStyleBackColor = true;
            this.checkBox1.CheckedChanged += new System.EventHandler(this.checkBox1_CheckedChanged);
            // 
            // listView1
            // 
            this.listView1.CheckBoxes = true;
            this.listView1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ColumnHeader0,
            this.ColumnHeader1,
            this.ColumnHeader2,
            this.columnHeader3});
            this.listView1.FullRowSelect = true;
            this.listView1.GridLines = true;
            this.listView1.Location = new System.Drawing.Point(18, 55);
            this.listView1.Name = "listView1";
            this.listView1.Size = new System.Drawing.Size(325, 200);
            this.listView1.TabIndex = 20;
            this.listView1.UseCompatibleStateImageBehavior = false;
            this.listView1.View = System.Windows.Forms.View.Details;
            this.listView1.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(this.listView1_ItemChecked);
            // 
            // ColumnHeader0
            // 
            this.ColumnHeader0.Text = "数据库";
            this.ColumnHeader0.Width = 70;
            // 
            // ColumnHeader1
            // 
            this.ColumnHeader1.Text = "账套编号";
            this.ColumnHeader1.Width = 85;
            // 
            // ColumnHeader2
            // 
            this.ColumnHeader2.Text = "账套名称";
            this.ColumnHeader2.Width = 85;
            // 
            // columnHeader3
            // 
            this.columnHeader3.Text = "版本号";
            this.columnHeader3.Width = 80;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(24, 16);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(89, 12);
            this.label7.TabIndex = 19;
            this.label7.Text = "请选择数据库：";
            // 
            // groupBoxServerInfo
            // 
            this.groupBoxServerInfo.Controls.Add(this.groupBox31);
            this.groupBoxServerInfo.Location = new System.Drawing.Point(168, 5);
            this.groupBoxServerInfo.Name = "groupBoxServerInfo";
            this.groupBoxServerInfo.Size = new System.Drawing.Size(350, 289);
            this.groupBoxServerInfo.TabIndex = 20;
            // 
            // groupBox31
            // 
            this.groupBox31.Controls.Add(this.label9);
            this.groupBox31.Controls.Add(this.txtServerName);
            this.groupBox31.Controls.Add(this.label11);
            this.groupBox31.Controls.Add(this.label12);
            this.groupBox31.Controls.Add(this.txtUserID);
            this.groupBox31.Controls.Add(this.txtPaw);
            this.groupBox31.Font = new System.Drawing.Font("宋体", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.groupBox31.ForeColor = System.Drawing.Color.Navy;
            this.groupBox31.Location = new System.Drawing.Point(23, 30);
            this.groupBox31.Name = "groupBox31";
            this.groupBox31.Size = new System.Drawing.Size(288, 239);
            this.groupBox31.TabIndex = 20;
            this.groupBox31.TabStop = false;
            this.groupBox31.Text = "请输入数据库相关信息";
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Font = new System.Drawing.Font("宋体", 9F);
            this.label9.ForeColor = System.Drawing.Color.Black;
            this.label9.Location = new System.Drawing.Point(39, 70);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(53, 12);
            this.label9.TabIndex = 8;
            this.label9.Text = "服务器：";
            // 
            // txtServerName
            // 
            this.txtServerName.Font = new System.Drawing.Font("宋体", 9F);
            this.txtServerName.Location = new System.Drawing.Point(100, 64);
            this.txtServerName.Name = "txtServerName";
            this.txtServerName.Size = new System.Drawing.Size(140, 21);
            this.txtServerName.TabIndex = 0;
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Font = new System.Drawing.Font("宋体", 9F);
            this.label11.ForeColor = System.Drawing.Color.Black;
            this.label11.Location = new System.Drawing.Point(39, 178);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(53, 12);
            this.label11.TabIndex = 9;
            this.label11.Text = "密  码：";
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Font = new System.Drawing.Font("宋体", 9F);
            this.label12.ForeColor = System.Drawing.Color.Black;
            this.label12.Location = new System.Drawing.Point(39, 122);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(53, 12);
            this.label12.TabIndex = 10;
            this.label12.Text = "用户名：";
            // 
            // txtUserID
            // 
            this.txtUserID.Font = new System.Drawing.Font("宋体", 9F);
            this.txtUserID.Location = new System.Drawing.Point(100, 117);
            this.txtUserID.Name = "txtUserID";
            this.txtUserID.Size = new System.Drawing.Size(140, 21);
            this.txtUserID.TabIndex = 1;
            // 
            // txtPaw
            // 
            this.txtPaw.Font = new System.Drawing.Font("宋体", 9F);
            this.txtPaw.Location = new System.Drawing.Point(100, 172);
            this.txtPaw.Name = "txtPaw";
            this.txtPaw.PasswordChar = '*';
            this.txtPaw.Size = new System.Drawing.Size(140, 21);
            this.txtPaw.TabIndex = 2;
            // 
            // groupBoxProgress
            // 
            this.groupBoxProgress.Controls.Add(this.marquee1);
            this.groupBoxProgress.Controls.Add(this.lblMessage);
            this.groupBoxProgress.Controls.Add(this.label3);
            this.groupBoxProgress.Controls.Add(this.label1);
            this.groupBoxProgress.Controls.Add(this.label2);
            this.groupBoxProgress.Location = new System.Drawing.Point(170, 5);
            this.groupBoxProgress.Name = "groupBoxProgress";
            this.groupBoxProgress.Size = new System.Drawing.Size(324, 292);
            this.groupBoxProgress.TabIndex = 22;
            // 
            // marquee1
            // 
            this.marquee1.Location = new System.Drawing.Point(21, 168);
            this.marquee1.MinimumSize = new System.Drawing.Size(80, 10);
            this.marquee1.Name = "marquee1";
            this.marquee1.Size = new System.Drawing.Size(300, 20);
            this.marquee1.TabIndex = 30;
            this.marquee1.Text = "marquee1";
            // 
            // lblMessage
            // 
            this.lblMessage.Location = new System.Drawing.Point(22, 193);
            this.lblMessage.Name = "lblMessage";
            this.lblMessage.Size = new System.Drawing.Size(308, 23);
            this.lblMessage.TabIndex = 29;
            this.lblMessage.TextColor = System.Drawing.Color.Black;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("宋体", 9F);
            this.label3.Location = new System.Drawing.Point(23, 152);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(203, 12);
            this.label3.TabIndex = 28;
            this.label3.Text = "升级需要一定的时间，请耐心等待...";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("宋体", 9F);
            this.label1.ForeColor = System.Drawing.Color.Black;
            this.label1.Location = new System.Drawing.Point(23, 73);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(149, 12);
            this.label1.TabIndex = 27;
            this.label1.Text = "升级所需的信息已收集完毕";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("宋体", 9F);
            this.label2.Location = new System.Drawing.Point(21, 111);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(179, 12);
            this.label2.TabIndex = 31;
            this.label2.Text = "请单击“开始升级”,进行升级　";
            // 
            // btnStartUpgrade
            // 
            this.btnStartUpgrade.Location = new System.Drawing.Point(367, 302);
            this.btnStartUpgrade.Name = "btnStartUpgrade";
            this.btnStartUpgrade.Size = new System.Drawing.Size(64, 23);
            this.btnStartUpgrade.TabIndex = 26;
            this.btnStartUpgrade.Text = "开始升级";
            this.btnStartUpgrade.UseVisualStyleBackColor = true;
            this.btnStartUpgrade.Click += new System.EventHandler(this.btnStartUpgrade_Click);
            // 
            // btnPre
            // 
            this.btnPre.Location = new System.Drawing.Point(278, 302);
            this.btnPre.Name = "btnPre";
            this.btnPre.Size = new System.Drawing.Size(64, 23);
            this.btnPre.TabIndex = 25;
            this.btnPre.Text = "上一步";
            this.btnPre.UseVisualStyleBackColor = true;
            this.btnPre.Click += new System.EventHandler(this.btnPre_Click);
            // 
            // btnExit
            // 
            this.btnExit.Location = new System.Drawing.Point(453, 302);
            this.btnExit.Name = "btnExit";
            this.btnExit.Size = new System.Drawing.Size(64, 23);
            this.btnExit.TabIndex = 24;
            this.btnExit.Text = "退    出";
            this.btnExit.UseVisualStyleBackColor = true;
            this.btnExit.Click += new System.EventHandler(this.btnExit_Click);
            // 
            // btnNext
            // 
            this.btnNext.Location = new System.Drawing.Point(367, 302);
            this.btnNext.Name = "btnNext";
            this.btnNext.Size = new System.Drawing.Size(64, 23);
            this.btnNext.TabIndex = 23;
            this.btnNext.Text = "下一步";
            this.btnNext.UseVisualStyleBackColor = true;
            this.btnNext.Click += new System.EventHandler(this.btnNext_Click);
            // 
            // frmMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(528, 330);
            this.Controls.Add(this.groupBoxSelectPath);
            this.Controls.Add(this.groupBoxServerInfo);
            this.Controls.Add(this.groupBoxDatabaseList);
            this.Controls.Add(this.groupBoxProgress);
            this.Controls.Add(this.btnStartUpgrade);
            this.Controls.Add(this.btnPre);
            this.Controls.Add(this.btnExit);
            this.Controls.Add(this.btnNext);
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmMain";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Fabrikam分销ERP V1 版本升级向导";
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.groupBoxSelectPath.ResumeLayout(false);
            this.groupBoxSelectPath.PerformLayout();
            this.groupBoxDatabaseList.ResumeLayout(false);
            this.groupBoxDatabaseList.PerformLayout();
            this.groupBoxServerInfo.ResumeLayout(false);
            this.groupBox31.ResumeLayout(false);
            this.groupBox31.PerformLayout();
            this.groupBoxProgress.ResumeLayout(false);
            this.groupBoxProgress.PerformLayout();
            this.ResumeLayout(false);

        }


    }
}
