/*
 * Fills a contact page with the dealer record of the current account set. Initialize reads one row
 * through getStartPage and copies its columns into the page Context, turning the website into an
 * absolute link.
 */
using System;
using System.Linq;
using Galbenia.Web.Script;
using D9.Model;
using D9.BLL;
using Galbenia.Task;
using D9.BLL.SysSet;
using D9.Model.BaseInfo;
using D9.Model.SysSet;
using D9.BLL.Bill;

namespace D9.Common
{
    /// <summary>
    /// 经销商联系信息页面
    /// </summary>
    public class MyManagerPage : Galbenia.Web.Script.Page
    {
        public override void Initialize()
        {
            base.Initialize();
            IHashObject dealer = getStartPage();
            Context["name"] = dealer["DealerName"];
            Context["phonenum"] = dealer["DealerPhoneNum"];
            Context["time"] = dealer["DealerServiceTime"];
            string website = dealer["DealerWebsite"].ToString();
            Context["website"] = website == "" ? "" : (website.IndexOf("http://") >= 0 || website.IndexOf("https://") >= 0) ? website : "http://" + website;
            Context["qq"] = dealer["DealerQQ"];
        }

        /// <summary>
        /// 获取当前账套的经销商信息
        /// </summary>
        /// <returns></returns>
        public static IHashObject getStartPage()
        {
            using (DbHelper dbHelper = new DbHelper(LoadDataAccess.GetConnection("D9Master")))
            {
                // The salesman's Tel, when it is not empty, replaces DealerPhoneNum. The account
                // matches when either usercode or fullname equals the session's ZTName, and top 1
                // keeps the result to a single row.
                string sql = @"select top 1 CASE WHEN ISNULL(Tel,'')='' THEN ISNULL(DealerPhoneNum,'') ELSE Tel END AS DealerPhoneNum,
             DealerQQ,DealerName,DealerServiceTime,DealerWebsite from D9AccountList  LEFT JOIN dbo.MasterUser ON dbo.MasterUser.ID=dbo.D9AccountList.SaleManID where D9AccountList.usercode = @ZTName or D9AccountList.fullname = @ZTName ";
                dbHelper.AddParameter("@ZTName", SessionManager.ZTName);
                return dbHelper.SelectFirstRow(sql);
            }
        }
    }
}
