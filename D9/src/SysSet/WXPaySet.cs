/*
 * Payment settings page: Initialize loads the stored settings and the auto-download flag for the
 * client, and SaveCfg saves the submitted settings. After a successful save, SaveCfg also writes a
 * WxPayConfig for the current session profile, built from the saved values and app settings.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Galbenia.Web.Script;
using System.IO;
using StructureMap;
using D9.BLL;
using WeiXinGraspSdk;
using D9.BLL.SysSet;
using Galbenia.Web.Ajax;
using D9.Interface.Model;

namespace D9.SysSet
{
    [NeedLogin]
    public class WXPaySet : Galbenia.Web.Script.Page
    {
        WXPaySetBLL m_WXPaySetBLL = new WXPaySetBLL();
        public override void Initialize()
        {
            base.Initialize();

            Context["LabelStyle"] = D9.Common.D9Settings.LabelStyle;

            IHashObject data = m_WXPaySetBLL.QueryData();
            Context["DataSource"] = data;

            // The flag is true only for "1"; a missing value falls back to "0" and gives false.
            Context["IsAutoDownLoad"] = (data.GetValue<string>("AutoDownLoadWXBill", "0") == "1");

        }

        [WebMethod]
        public IResultData SaveCfg(IHashObject data)
        {

            IResultData resultData = m_WXPaySetBLL.SaveCfg(data);
            if (resultData.IsSuccess)
            {
                // After a successful save, CustomData holds the saved values used to build the
                // runtime config.
                IHashObject resultObj = (IHashObject)resultData.CustomData;

                // AppID, Notity_URL, MchID and SubMchID come from the saved data, defaulting to
                // empty strings. The log and report levels come from app settings, and the
                // certificate path is resolved under the application's base directory.
                WxPayConfigSettings.SetValue(SessionManager.GetProfile(), new WxPayConfig
                {
                    AppID = resultObj.GetValue<string>("AppID", string.Empty),
                    AppSecret = "<WX_APP_SECRET>",
                    Log_Level = Galbenia.Configuration.AppSettings.GetInt("WXLog_Level"),
                    Notity_URL = resultObj.GetValue<string>("Notity_URL", string.Empty),
                    Report_Level = Galbenia.Configuration.AppSettings.GetInt("WXReport_Level"),
                    ServerKey = "",
                    ServerMCHID = resultObj.GetValue<string>("MchID", string.Empty),
                    SSLCert_Password = "<SSL_CERT_PASSWORD>",
                    SSLCert_Path = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "WXRefund\\apiclient_cert.p12"),
                    Sub_MCHID = resultObj.GetValue<string>("SubMchID", string.Empty)
                });

            }
            // The save result is returned either way; a failed save leaves the stored profile
            // config untouched.
            return resultData;
        }

    }
}
