/*
 * Edits an account's product branding, keeping an uploaded logo between requests in a process-wide
 * dictionary keyed by session ID. Initialize loads the account's product info, seeds that
 * dictionary with the stored logo, and falls back to built-in defaults when nothing is found.
 * SaveData replaces the session's entry with a newly uploaded GIF, JPG or PNG, and
 * doSaveProductInfo attaches whatever bytes the session holds to the data it saves. ClearModel
 * drops the entry and GetGraph reads it, so the same session must reach these calls for the logo
 * to carry over.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI.WebControls;
using Galbenia.Web.Script;
using D9.BLL.Master;
using D9.Model.D9Master;
using Galbenia.Web.Ajax;
using D9.Model;
using System.Configuration;
using System.IO;
using D9.Interface.Model;

namespace D9.Master
{
    public class ModifyProduct : Page
    {

        public override void Initialize()
        {
            base.Initialize();
            IHashObject obj = (HashObject)pageParams;
            D9AccountModel param = new D9AccountModel();
            param.ServerID = obj.GetValue<int>("ServerID", 0);
            param.DbName = obj.GetValue<string>("DbName", "0");
            param.AId = obj.GetValue<int>("AId", 0);
            param.UserCode = obj.GetValue<string>("UserCode", "0");

            AccountManageBLL bll = new AccountManageBLL();
            AcProductInfoModel model= bll.GetAcProductInfo(param, Convert.ToInt32(ConfigurationManager.AppSettings["IsMultiServer"].ToString()));
            if (model != null&& model.LogoImg!=null) {
                // Any earlier entry for this session is removed before adding, because
                // Dictionary.Add throws on a duplicate key.
                lock (picDic) {
                if (picDic.ContainsKey(HttpContext.Current.Session.SessionID.ToString()))
                {
                    picDic.Remove(HttpContext.Current.Session.SessionID.ToString());
                }
                picDic.Add(HttpContext.Current.Session.SessionID.ToString(), model.LogoImg);
                }
            }
            // Defaults apply only when no product info is returned; a model with a null logo is
            // kept as is and simply leaves the dictionary untouched.
            if (model == null) {
                model = new AcProductInfoModel() {
                    SystemTitle = "管家婆 D9", SoftServiceText = "下载微服四方获取服务支持：", SoftService = "http://www.softvendor.example/hd/zskf/",
                    SoftName = "示例软件股份有限公司",SoftAddr="示例市示例区示例路1号",SoftPost="100000",SoftUrl="http://www.softvendor.example"
                };
            }
            Context["obj"] = model;
        }
        [WebMethod]
        public IResultData doSaveProductInfo(AcProductInfoModel data,int serverid,string dbname)
        {
            AccountManageBLL bll = new AccountManageBLL();
            // Stays null when the session has no entry, so the saved LogoImg is null in that case.
            byte[] imgbyte = null;
            lock (picDic)
            if (picDic.ContainsKey(HttpContext.Current.Session.SessionID.ToString()))
            {
                picDic.TryGetValue(HttpContext.Current.Session.SessionID.ToString(), out imgbyte);
            }
    
   

            data.LogoImg = imgbyte;
            return bll.doSaveProductInfo(data,serverid,dbname, Convert.ToInt32(ConfigurationManager.AppSettings["IsMultiServer"].ToString()));
        }

        /// <summary>
        /// 主要是保存客户端上传的文件
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public object SaveData(FileInfo fileInfo)
        {
            HttpPostedFile fileBase = fileInfo.LogoFile;
            if (fileBase.ContentLength == 0)
                throw new Exception("上传的文件不存在或没有内容");
            lock (picDic)
            if (picDic.ContainsKey(HttpContext.Current.Session.SessionID.ToString()))
            {
                picDic.Remove(HttpContext.Current.Session.SessionID.ToString());
            }
        
            // The extension is upper-cased, so .jpg and .JPG both pass. A rejected file throws
            // after the session's previous entry has already been removed.
            string ext = Path.GetExtension(fileBase.FileName).ToUpper();
            if (ext != ".GIF" && ext != ".JPG" && ext != ".PNG")
                throw new Exception("请上传jpg、png、gif格式的图片");
            //保存图片文件
            int fileSize = 0;
            byte[] img;
            using (Stream dataStream = fileBase.InputStream) {
                fileSize = (int)dataStream.Length;
                img = new byte[fileSize];
                dataStream.Read(img, 0, fileSize);
            }
            lock (picDic) picDic[HttpContext.Current.Session.SessionID.ToString()] = img;
            
            return string.Empty;
        }
        /// <summary>
        /// 保存文件的Model
        /// </summary>
        public class FileInfo {
            public HttpPostedFile LogoFile;
    
        }

        public static byte[] GetGraph()
        {
            lock (picDic) {
            if (!picDic.ContainsKey(HttpContext.Current.Session.SessionID.ToString())) {
                return null;
            }

            byte[] img = null;
            picDic.TryGetValue(HttpContext.Current.Session.SessionID.ToString(), out img);
            return img;
            }
        }



        /// <summary>
        /// Static, so it is shared by every request and session in the application; the lock around
        /// each access keeps concurrent requests from modifying it at the same time.
        /// </summary>
        private static Dictionary<string, byte[]> picDic = new Dictionary<string, byte[]>();

        [WebMethod]
        public void ClearModel()
        {
            lock (picDic)
            if (picDic.ContainsKey(HttpContext.Current.Session.SessionID.ToString()))
                picDic.Remove(HttpContext.Current.Session.SessionID.ToString());
        }
    

    }
}
