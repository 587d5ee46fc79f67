/*
 * Accepts an uploaded image, saves it under UserData/QRPayImage with a timestamped name, and
 * stores both its relative path and its bytes in the Sysdata row for the Alipay or WeChat payment
 * QR code. The result goes back as a JSON string: Status 0 with the public path on success, or
 * Status 1 with the exception message.
 */
using SoltaVel.CodeClass.WebClass.MethodClass;
using SoltaVel.DBManager;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace SoltaVel.Controllers
{
    public class UploadController : Controller
    {
        public static readonly log4net.ILog logError = log4net.LogManager.GetLogger("logerror");

        public ActionResult UploadPic(string type, string fileName)
        {
            try
            {
                var pic = System.Web.HttpContext.Current.Request.Files;

                // 解释中文                             
                var fileDecodeName = HttpUtility.UrlDecode(fileName);
                var path = Server.MapPath("~/UserData/QRPayImage/");
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                // Takes everything from the last dot on, so "photo.PNG" gives ".PNG".
                string myType = fileDecodeName.Substring(fileDecodeName.LastIndexOf('.'), fileDecodeName.Length - fileDecodeName.LastIndexOf('.'));
                // The test is a substring match on the upper-cased extension, and anything else,
                // such as ".tiff", is replaced by ".jpg".
                if (!(myType.ToUpper().Contains("BMP") || myType.ToUpper().Contains("JPG") || myType.ToUpper().Contains("PNG") || myType.ToUpper().Contains("GIF") || myType.ToUpper().Contains("JPEG")))
                {
                    myType = ".jpg";
                }
                // hh is the 12-hour clock, and fffffff adds seven fractional-second digits.
                fileName = WebBaseClass.DbName + DateTime.Now.ToString("yyyy-MM-dd-hh-mm-ss-fffffff") + myType;
                // Only the first posted file is saved; any others in the request are ignored.
                pic[0].SaveAs(path + fileName);
                // Reads the saved file back so its bytes go into the TypeImage column alongside
                // the path.
                FileStream fs = new FileStream(path + fileName, FileMode.Open);
                byte[] Img_Byte = new Byte[fs.Length];
                Img_Byte = (new BinaryReader(fs).ReadBytes(Convert.ToInt32(fs.Length)));
                string Sql = "";
                var param = new
                {
                    TypeValues = "../UserData/QRPayImage/" + fileName,
                    TypeImage = Img_Byte,
                    xiwamaxtime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")
                };
                // Any type other than "alipay" updates the WeChat row.
                if (type == "alipay")
                {
                    Sql = string.Format("UPDATE dbo.MdD9_Sysdata SET TypeValues=@TypeValues,TypeImage=@TypeImage,xiwamaxtime=@xiwamaxtime WHERE TypeName='QrCodeAlipay'");
                }
                else
                {
                    Sql = string.Format("UPDATE dbo.MdD9_Sysdata SET TypeValues=@TypeValues,TypeImage=@TypeImage,xiwamaxtime=@xiwamaxtime WHERE TypeName='QrCodeWeChat'");
                }
                fs.Close();
                SQLDBManger.getDbDapperHelper(WebBaseClass.DbName).ExecuteNonQuery(Sql, param, null, 60, null);
                return Content(JsonConvert.SerializeObject(new { Status = 0, Path = Url.Content("~/UserData/QRPayImage/" + fileName), Type = type, Message = "上传成功!" }));
            }
            catch (Exception ex)
            {
                return Content(JsonConvert.SerializeObject(new { Status = 1, Message = ex.Message }));
            }
        }
    }
}
