/*
 * Checks whether the product's licence dongle is present, first through the SecurityService web
 * service and then through the local GSecurityLib, and logs failures to a text file. CheckDog
 * returns true as soon as the service check succeeds and only otherwise calls checkDogOnline. Both
 * checks read the series, password and service URL from InitProduceInfo, so those must be set
 * first. copydllfordogcheck prepares the files the checks use: it stops IIS, copies the platform
 * DLLs and the service page into the program folder, and restarts IIS.
 */
using System;
using System.IO;
using ElreRia.UpgradePackage.SecurityService;
namespace ElreRia.UpgradePackage.Helpers
{
    class DogHelper
    {
        public enum returnValue : int
        {
            NoDog = 9,
            NotValid = 0,
            ValidAndNoNetwork = 1,
            ValidBut14Day = 2,
            Error = 99999
        }
       
        public static void copydllfordogcheck()
        {
            Utilities.stopIis();
            string zipupfile = Utilities.GetApplicationFolder();
            // Distinguish64or32System gives "64" only for a 64-bit process, so any other result
            // takes the X86 copies.
            string sysbit = Utils.Distinguish64or32System();
            // The chosen platform's bin DLLs are copied from the X64 or X86 folder into the
            // application folder itself.
            if (sysbit == "64")
                FileHelper.CopyFileByType(zipupfile + "\\X64\\bin\\", zipupfile, "*.dll", false, true);
            else
                FileHelper.CopyFileByType(zipupfile + "\\X86\\bin\\", zipupfile, "*.dll", false, true);
            if (sysbit == "64")
            {


                // These copies go from the application folder into the installed program under
                // InitProduceInfo.ProgramPath, and existing files are overwritten.
                File.Copy(Path.Combine(Utilities.GetApplicationFolder(), "Program\\bin\\dogrwx64.dll"), Path.Combine(InitProduceInfo.ProgramPath, "Program\\bin\\dogrwx64.dll"), true);
                File.Copy(Path.Combine(Utilities.GetApplicationFolder(), "Program\\bin\\gsecurityx64.dll"), Path.Combine(InitProduceInfo.ProgramPath, "Program\\bin\\gsecurityx64.dll"), true);
            }
            else
            {
                File.Copy(Path.Combine(Utilities.GetApplicationFolder(), "Program\\bin\\dogrwx86.dll"), Path.Combine(InitProduceInfo.ProgramPath, "Program\\bin\\dogrwx86.dll"), true);
                File.Copy(Path.Combine(Utilities.GetApplicationFolder(), "Program\\bin\\gsecurityx86.dll"), Path.Combine(InitProduceInfo.ProgramPath, "Program\\bin\\gsecurityx86.dll"), true);
            }

            File.Copy(Path.Combine(Utilities.GetApplicationFolder(), "Program\\bin\\WebSecService.dll"), Path.Combine(InitProduceInfo.ProgramPath, "Program\\bin\\WebSecService.dll"), true);
            File.Copy(Path.Combine(Utilities.GetApplicationFolder(), "Program\\SecurityService.asmx"), Path.Combine(InitProduceInfo.ProgramPath, "Program\\SecurityService.asmx"), true);

            Utils.RestartIIS();
        }
        /// <summary>
        /// 检查指定加密锁是否连接
        /// </summary>
        /// <returns></returns>
        public static  bool CheckDog()
        {
            // The web service check runs first; the local library is tried only when it returns
            // false.
            bool checkResult = checkDogTelnet();

            if (checkResult)
                return checkResult;

            return checkDogOnline();
        }

        public static  bool checkDogOnline()
        {
            try
            {
                // GSecurityLib must log in with the product series and password before SuperCheck;
                // a failed login returns false without calling it.
                QuanoLia.ProductInfo m_Pi = new QuanoLia.ProductInfo();
                m_Pi.ProductSeries = InitProduceInfo.pSeries;
                bool result = QuanoLia.GSecurityLib.Login(ref m_Pi, InitProduceInfo.pSeriesPw);
                if (!result)
                {
                    return false;
                }
                bool result2 = QuanoLia.GSecurityLib.SuperCheck();
                return result2;
            }
            catch (Exception e)
            {
                // writeUpDateLog(Exception) calls Application.Exit after logging, so an exception
                // here returns false and also asks the application to close.
                writeUpDateLog(e);
                return false;
            }
        }

        /// <summary>
        /// Telnet登录获取加密锁信息
        /// </summary>
        /// <returns></returns>
        public static bool checkDogTelnet()
        {
            try
            {
                bool result2;
                using (ElreRia.UpgradePackage.SecurityService.SecurityService oWisdomDogDCP = new ElreRia.UpgradePackage.SecurityService.SecurityService())
                {
                    // With no service URL configured, the check returns false at once, which makes
                    // CheckDog fall through to the local check.
                    if (string.IsNullOrEmpty(InitProduceInfo.ServiceUrl))
                        return false;
                    // The configured value is a base address, and "/SecurityService.asmx" is
                    // appended to it.
                    oWisdomDogDCP.Url = InitProduceInfo.ServiceUrl + "/SecurityService.asmx";
                    ErrorInfo error = new ErrorInfo();
                    ProductInfoR3Ex Pi = new ProductInfoR3Ex();
                    //指明产品系列
                    Pi.ProductSeries = InitProduceInfo.pSeries;

                    //指明密码
                    Pi.Password = InitProduceInfo.pSeriesPw;

                    //指定顺序为先硬件加密锁再网络加密锁
                    Pi.Properties = "DogTypeList=1,0";

                    // Login fills Pi.Handle, which SuperCheck and Logout then use; a non-zero
                    // Login result returns false before either is called.
                    try
                    {
                        //登录，如果发生错误返回非零值
                        if (0 != oWisdomDogDCP.Login(ref Pi, ref error))
                        {
                            return false;
                        }

                        //验证加密锁
                        result2 = oWisdomDogDCP.SuperCheck(Pi.Handle);

                        //退出
                        oWisdomDogDCP.Logout(Pi.Handle);
                    }

                    catch (Exception e)
                    {
                        writeUpDateLog(e);
                        return false;
                    }
                }
                // result2 is always assigned when this line is reached, because every other path
                // inside the using block returns.
                return result2;
            }
            catch (Exception e)
            {
                writeUpDateLog(e);
                return false;
            }

        }
        #region 记录调用加密锁过程
        /// <summary>
        /// 记录调用加密锁过程
        /// </summary>
        /// <param name="e"></param>
        public static void writeUpDateLog(Exception e)
        {
            // Appends to Log.txt under Utils.LogPath; FileMode.Append creates the file when it is
            // missing.
            string strFile = Path.Combine(Utils.LogPath, "Log.txt");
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
            // Because of this call, every exception logged through this overload also ends the
            // application's message loops.
            System.Windows.Forms.Application.Exit();
        }
        /// <summary>
        /// Writes the same format without a stack trace and, unlike the Exception overload, does
        /// not exit the application.
        /// </summary>
        public static void writeUpDateLog(string msg)
        {
            string strFile = Path.Combine(Utils.LogPath, "Log.txt");
            //如果不存在此文件，则创建该文件
            FileStream aFile = new FileStream(strFile, FileMode.Append, FileAccess.Write);

            //得到可写的文件流的对象。
            StreamWriter sw = new StreamWriter(aFile);
            //将数据添加到流的最后。


            sw.WriteLine(System.DateTime.Now.ToString());
            sw.WriteLine("Message:" + msg);
            sw.WriteLine("---------------------------------------------------------------------------\n");
            sw.Flush();
            sw.Close();
            aFile.Close();



        }
        #endregion
    }


}
