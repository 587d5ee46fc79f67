/*
 * Builds the data for the about page: Initialize puts a hash of licence, version and account-set
 * details into Context, plus a flag for whether to show the user count. Registration details come
 * from the "d9master" connection, looked up by the session's ZT name and database name. The
 * package date, other settings and account-set info come from the session connection. The version
 * string is read from the executing assembly's version, and the date from the assembly file's last
 * write time.
 */
using Galbenia.Web.Script;
using System;
using System.IO;
using Galbenia.Web.Ajax;
using Galbenia.Task;
using D9.BLL.SysSet;
using D9.BLL;
using D9.Model.SysSet;
using D9.Interface.Model;
using System.Reflection;
using D9.Model;
using D9.Common;
using System.Data;

namespace D9.SysSet
{
    [NeedLogin]
    public class AboutSoft : Page
    {
        private static DateTime minVersionDateTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 0, 0, 0);

        public override void Initialize()
        {
            base.Initialize();

            Context["about"] = AboutItems();
            //是否显示用户数
            DataRow[] rows= new AboutSoftBLL().getOtherCfg(SessionManager.ConnectionString).Select("CfgName='IsShowUserNum'");
            // With no IsShowUserNum row the count is shown. Otherwise it is shown only when
            // CfgValue parses to 1, and int.Parse throws on a non-numeric value.
            Context["IsShowUserNum"] = rows.Length>0?int.Parse(rows[0]["CfgValue"].ToString()) == 1 :true;
        }
        private IHashObject AboutItems()
        {
            AboutSoftBLL bll = new AboutSoftBLL();
            string conString = SessionManager.ConnectionString;

            IHashObject item1 = new HashObject();
            // This is the registration record read from the master database, not from the
            // session's account set.
            D9AccountModel acc = getRegistEesult();
            item1["licensestr"] = acc.UserCode;
            item1["softtime"] = D9Version.GetReleaseTime;

            var version = Assembly.GetExecutingAssembly().GetName().Version;
            item1["version"] = string.Format("V{0}", version);
            item1["date"] = File.GetLastWriteTime(GetType().Assembly.Location).ToString("yyyy-MM-dd HH:mm:ss");
            item1["packdate"] = bll.getPackDate(conString);
            item1["comName"] = acc.FullName;
            item1["regtime"] = acc.RegDate == null ? "" : acc.RegDate.ToString("yyyy-MM-dd");
            item1["endtime"] = acc.ExpiringDate;
            // An empty or null UserNumber is shown as a single user.
            item1["usercount"] = string.IsNullOrEmpty(acc.UserNumber) ? "1" : acc.UserNumber;
            // An empty DogNumber marks the trial edition; any dog number marks the formal edition.
            item1["softname"] = string.Format("管家婆 D9 V{0}{1}", "7.5.0", string.IsNullOrEmpty(acc.DogNumber) ? "【试用版】" : "【正式版】");
            item1["registername"] = acc.RegisterName;
            D9ZTInfoModel zt = LoginHelper.GetD9ZtInfo(SessionManager.ConnectionString);
            string ztVersionCategory = "";
            // Codes "0", "1" and "2" map to the basic, standard and flagship labels; any other
            // code leaves the label empty.
            switch (zt.VersionCategory)
            {
                case "0":
                    ztVersionCategory = "基础版";
                    break;
                case "1":
                    ztVersionCategory = "标准版";
                    break;
                case "2":
                    ztVersionCategory = "旗舰版";
                    break;
            }
            item1["VersionCategory"] = ztVersionCategory;//账套版本
            return item1;
        }

        private string GetDate(Version version)
        {
            //根据版本号的Build和Revision计算时间
            DateTime buildDateTime = minVersionDateTime.AddDays(version.Build).AddSeconds(version.Revision * 2);

            return buildDateTime.ToString("yyyy-MM-dd HH:mm:ss");
        }

        //获取注册信息
        private D9AccountModel getRegistEesult()
        {
            D9AccountModel result = new D9AccountModel();
            AboutSoftBLL bll = new AboutSoftBLL();
            string ztname = SessionManager.ZTName;
            string zh_name = SessionManager.DBName;
            string ConnectionString= LoadDataAccess.GetConnection("d9master");
                
            return bll.getregistresult(ztname, zh_name, ConnectionString);
            
        }
    }
}
