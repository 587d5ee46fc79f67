/*
 * Builds an uppercase hash string that identifies this server install. The hashed text combines
 * the machine's hardware UUID, the URL-encoded application root path, the URL-encoded site name
 * and the caller's string. The path and site name are read outside the try, so the call needs a
 * current HTTP request. A failure in the WMI query only drops the UUID from the hashed text.
 */
using System;
using System.Management;
using System.Web;
using D9.Common;
using System.Web.Hosting;

namespace D9.Api
{
    public class GetUUID
    {
        public static string GetServerUUID(string str)
        {
            string sResult = string.Empty;

            string sServerPath = HttpUtility.UrlEncode(HttpContext.Current.Server.MapPath("~/"));

            string sSiteName = HttpUtility.UrlEncode(HostingEnvironment.ApplicationHost.GetSiteName());

            try
            {
                var oMc = new ManagementClass("Win32_ComputerSystemProduct");
                var oMoc = oMc.GetInstances();
                string sUUID = "";
                // When several instances are returned, only the last one's uuid is kept.
                foreach (ManagementBaseObject o in oMoc)
                {
                    sUUID = o["uuid"].ToString();
                }
                sResult = StringHelper.MD5Encoding(string.Format("{0}{1}{2}{3}", sUUID, sServerPath, sSiteName, str)).ToUpper().Trim();
            }
            catch
            {
                sResult = StringHelper.MD5Encoding(string.Format("{0}{1}{2}", sServerPath, sSiteName, str)).ToUpper().Trim();
            }


            return sResult;
        }

    }
}
