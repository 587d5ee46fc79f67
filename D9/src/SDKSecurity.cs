/*
 * Provides the platform API account for the current profile and keeps it in a static, synchronized
 * Hashtable keyed by profile. AppInfo returns the cached account, or builds one from the stored
 * sign-up data. ClearAppInfo drops the current profile's entry, so the next AppInfo call reloads
 * it. Product describes the calling product, and BaseUri is read from app settings on each access.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Collections;
using Galbenia.Web.Script;

using D9.BLL;
using MyGJP.SDK;
using MyGJP.SDK.HttpSDK.Param;
using MyGJP.SDK.Interface;
using MyGJP.SDK.Model;
using D9.BLL.OSMgt;
namespace D9
{
    /// <summary>
    /// 服务器企业编号和密钥信息
    /// </summary>
    public class SDKSecurity : IAppSecurity
    {
        static Hashtable profileAccount = Hashtable.Synchronized(new Hashtable());
        static object sysLock = new object();

        public IEntitySecurity AppInfo()
        {
            var profile = SessionManager.GetProfile();
            if (profileAccount.ContainsKey(profile))
            {
                return (IEntitySecurity)profileAccount[profile];
            }
            else
            {
                var user = new APIAccount();
                
                user.BaseUri = this.BaseUri;                

                var osData = new SignUpBLL().GetOSGData();
                // The account is cached only when sign-up data exists. Otherwise it is rebuilt on
                // each call, and the returned account carries only BaseUri.
                if (osData.Count > 0)
                {
                    user.UserName = osData.GetValue<string>("companyname", "");
                    user.PassWord = osData.GetValue<string>("password", "");
                    user.AppKey = osData.GetValue<string>("appkey", "");
                    user.AppSecret = osData.GetValue<string>("appsecret", "");
                    profileAccount[SessionManager.GetProfile()] = user;
                }

                return user;
            }            
        }

        /// <summary>
        /// 清除当前账套缓存的微管家平台信息
        /// </summary>
        public static void ClearAppInfo() {
            profileAccount.Remove(SessionManager.GetProfile());
        }

        /// <summary>
        /// 产品信息
        /// </summary>
        /// <returns></returns>
        public GraspProInfo Product()
        {
            return new GraspProInfo() { Name = "ellerel D9", Tag = "D9", Version = D9Version.InternalVersion };
        }

        /// <summary>
        /// The setter discards its value, so BaseUri always reflects the MyGJPUrl app setting.
        /// </summary>
        public string BaseUri { get { return Galbenia.Configuration.AppSettings.GetString("MyGJPUrl"); } set { } }
    }
}
