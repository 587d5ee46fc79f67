/*
 * Prepares a page that needs a login and exposes one web method. Initialize puts values taken from
 * the session into the page context for the template to use: the application's virtual path, MD5
 * hashes of the user id and database name, and an encrypted string that holds both.
 * GetGuideInfoByMenuType runs the guide-menu stored procedure for the session user and returns the
 * rows of its result as an array.
 */
using System;
using System.Linq;
using System.Web;
using Galbenia.Web.Script;
using Galbenia.Task;
using Galbenia.Web.Ajax;
using D9.Model;
using D9.BLL.Master;
using System.Data;
using D9.BLL;
using D9.Common;
using Microsoft.Win32;
using StructureMap;
using D9.Model.CustomException;


namespace D9.Skin3
{
    [NeedLogin]
    public class Flowchart : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            // AppDomainAppVirtualPath starts with a slash, so Substring(1) drops it. For example,
            // "/D9" becomes "D9", and an application at the site root ("/") yields an empty
            // string.
            base.Context["SoltaVel"] = System.Web.HttpRuntime.AppDomainAppVirtualPath.Substring(1);
            base.Context["md5UserID"] = StringHelper.MD5Encoding((SessionManager.UserID.ToString() ?? "").ToString().Trim());
            base.Context["DbName"] = StringHelper.MD5Encoding((SessionManager.DBName.ToString() ?? "").ToString().Trim());
            // The payload is a brace-wrapped list of keys and values with no quotes, such as
            // {UserID:5,DbName:abc}. It is not strict JSON, and it is encrypted on the next line.
            string data = "{UserID:" + SessionManager.UserID.ToString() + ",DbName:" + SessionManager.DBName.ToString() + "}";
            base.Context["d9phoneValue"] = GarveVio.AppUtils.posOmEncrypt(data, "YOUR_ENCRYPTION_KEY");
        }

        /// <summary>
        /// 获取流程信息
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public DataRow[] GetGuideInfoByMenuType(int menutype)
        {
            DataTable d = new DataTable();
            using (Task task = new Task(SessionManager.ConnectionString))
            {
                task.AddParameter("@UserID", SessionManager.UserID);
                d = task.ExecuteProcedure("UP_WS_GetGuideMenu");
                // The filter "1=1" is true for every row, so Select returns all rows. Returning
                // inside the using block disposes the task after the rows have been selected.
                return d.Select("1=1");
            }
        }
    }
}
