/*
 * Stores a source image for cropping and later cuts a region out of it, keeping every file under
 * data/images/<SessionID>/ below the application base path. UploadImageFile and AddImageFile both
 * go through AddCutInfo. AddCutInfo gives the file a random name and records its disk path in
 * session state, under a key built from the MD5 of its public URL. CutImage(ImageCutInfo) rebuilds
 * that key from the URL the client sends back, scales the crop box from displayed size to real
 * pixels, saves the cut bitmap beside the source and returns its URL. The clear methods delete one
 * session's folder or the whole images folder.
 */
using System;
using System.IO;
using System.Web;
using System.Web.SessionState;
using Galbenia.Web.Script;

namespace Galbenia.Web.Common
{
    /// <summary>
    /// 图片切割
    /// </summary>
    public class ImageCutInfo
    {
        /// <summary>
        /// 开始切割横坐标
        /// </summary>
        public int X { get; set; }

        /// <summary>
        /// 开始切割纵坐标
        /// </summary>
        public int Y { get; set; }

        /// <summary>
        /// 切割宽度
        /// </summary>
        public int Width { get; set; }

        /// <summary>
        /// 切割高度
        /// </summary>
        public int Height { get; set; }

        /// <summary>
        /// 图片显示宽度
        /// </summary>
        public int ImageWidth { get; set; }

        /// <summary>
        /// 图片显示高度
        /// </summary>
        public int ImageHeight { get; set; }
        /// <summary>
        /// 显示的图片路径
        /// </summary>
        public string imageUrl { get; set; }
    }

    /// <summary>
    /// Static helpers only; the per-session folder layout is rebuilt inline in AddCutInfo, CutImage
    /// and ClearSessionCacheDir, so the three must stay in step.
    /// </summary>
    public class ImageCutUtitls
    {
        /// <summary>
        /// Used both ways: UploadImageFile reads only File, while AddCutInfo returns one with only
        /// ImageUrl and RawImagePath set.
        /// </summary>
        public class CutFileInfo
        {
            public string ImageUrl { get; set; }

            public string RawImagePath { get; set; }

            public HttpPostedFile File { get; set; }
            
        }
        /// <summary>
        /// 上传截图文件
        /// </summary>
        /// <param name="fileInfo"></param>
        /// <returns></returns>
        public static HashObject UploadImageFile(CutFileInfo fileInfo)
        {
            // The caller always gets a HashObject: code 1 with imageUrl on success, or code 0 with
            // the exception message, because nothing is rethrown.
            var def = new HashObject();
            try
            {

                HttpPostedFile file = fileInfo.File;
                if (file == null)
                {
                    throw new Exception("上传的文件不存在");
                }

                int fileLen = file.ContentLength;
                if (fileLen == 0)
                {
                    throw new Exception("没有文件内容");
                }
                // The session entry is written before SaveAs. If the save throws, the catch
                // replaces code 1 with 0 and the message.
                var cutInf = AddCutInfo();
                def["code"] = 1;
                def["imageUrl"] = cutInf.ImageUrl;
                file.SaveAs(cutInf.RawImagePath);

            }
            catch (Exception ex)
            {
                def["code"] = 0;
                def["message"] = ex.Message;
            }
            return def;
        }

        /// <summary>
        /// 增加需求切图文件
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static string AddImageFile(string fileName)
        {
            if (string.IsNullOrEmpty(fileName)) return null;
            // A second character of ':' marks a drive path such as "C:\a.jpg", which is used
            // unchanged. Other names get the application base path in front, with one leading
            // slash removed. For example "/upload/a.jpg" becomes "<AppBasePath>upload\a.jpg" on
            // Windows. A one-character name skips this block.
            if (fileName.Length > 1 && fileName[1] != ':')
            {
                if (fileName[0] == '\\')
                {
                    fileName = fileName.Substring(1, fileName.Length - 1);
                    fileName = fileName.Replace('\\', Path.DirectorySeparatorChar);
                }
                else if (fileName[0] == '/')
                {
                    fileName = fileName.Substring(1, fileName.Length - 1);
                    fileName = fileName.Replace('/', Path.DirectorySeparatorChar);
                }
                fileName = Galbenia.Common.SystemInfo.AppBasePath + fileName;
            }
            var cutInf = AddCutInfo();
            // Unlike UploadImageFile, there is no catch here, so a missing source file throws to
            // the caller after the session entry has already been recorded.
            File.Copy(fileName, cutInf.RawImagePath);
            return cutInf.ImageUrl;
        }

        /// <summary>
        /// Needs HttpContext.Current with an enabled session. The name is "CutRAWImage" plus 32 hex
        /// digits plus ".jpg", whatever the real format of the data.
        /// </summary>
        private static CutFileInfo AddCutInfo()
        {
            string dir = "data" + Path.DirectorySeparatorChar + "images" + Path.DirectorySeparatorChar + HttpContext.Current.Session.SessionID + Path.DirectorySeparatorChar;
            string filePath = Galbenia.Common.SystemInfo.AppBasePath + dir;
            if (!Directory.Exists(filePath)) Directory.CreateDirectory(filePath);

            string imageKey = "CutRAWImage" + Guid.NewGuid().ToString().Replace("-", string.Empty) + ".jpg";

            string imagePath = filePath + imageKey;
            // AppRootPath always ends in "/". With the app at "/shop" this gives
            // "/shop/data/images/<sid>/CutRAWImage<guid>.jpg" once separators become slashes.
            string imageUrl = WebUtils.AppRootPath + dir + imageKey;
            imageUrl = imageUrl.Replace(Path.DirectorySeparatorChar, '/');

            // CutImage recomputes this exact key from the URL it receives, so the client must
            // return the URL string exactly as it was issued here.
            string key = Galbenia.Common.StringUtils.MD5(imageUrl);
            key = "CutRAWImageInfo:" + key;
            HttpContext.Current.Session[key] = imagePath;
            return new CutFileInfo { ImageUrl = imageUrl, RawImagePath = imagePath };
        }

        /// <summary>
        /// 开始切图
        /// </summary>
        /// <param name="img"></param>
        /// <param name="rect"></param>
        /// <returns></returns>
        public static System.Drawing.Bitmap CutImage(System.Drawing.Image img, System.Drawing.Rectangle rect)
        {
            try
            {
                // The destination is exactly rect's size and the source rect is drawn onto
                // (0,0,w,h), so pixels are copied 1:1. Any exception, such as a zero width, yields
                // null. The caller's Save then throws, and its catch turns that into code 0.
                var coreBitmap = new System.Drawing.Bitmap(rect.Width, rect.Height,
                                                               System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                using (var coreGraphics = System.Drawing.Graphics.FromImage(coreBitmap))
                {
                    coreGraphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                    coreGraphics.DrawImage(img, new System.Drawing.Rectangle(0, 0, rect.Width, rect.Height), rect,
                                           System.Drawing.GraphicsUnit.Pixel);
                    coreGraphics.Dispose();
                }
                return coreBitmap;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// 开始切图
        /// </summary>
        /// <param name="imageCutInfo"></param>
        /// <returns></returns>
        public static HashObject CutImage(ImageCutInfo imageCutInfo)
        {
            var def = new HashObject();
            try
            {
                string key = Galbenia.Common.StringUtils.MD5(imageCutInfo.imageUrl);
                key = "CutRAWImageInfo:" + key;
                // Only files registered by AddCutInfo in the current session can be found. Another
                // session's URL hashes to a key that is absent here.
                string imageFile = HttpContext.Current.Session[key] as string;
                if (string.IsNullOrEmpty(imageFile)) throw new Exception("截图文件不存在");

                System.Drawing.Image img = System.Drawing.Image.FromFile(imageFile);

                // ImageWidth and ImageHeight are the on-screen size the crop box was drawn on. For
                // example, a 1600x1200 file shown at 400x300 gives ratio 4 on both axes.
                double proportionWidth = 1.0 * img.Width / imageCutInfo.ImageWidth;
                double proportionHeight = 1.0 * img.Height / imageCutInfo.ImageHeight;

                var imgRect = new System.Drawing.Rectangle();
                // Continuing the example, X=50, Y=25, Width=100, Height=75 become 200, 100, 400,
                // 300. The int casts truncate fractional pixels toward zero.
                imgRect.X = (int)(imageCutInfo.X * proportionWidth);
                imgRect.Y = (int)(imageCutInfo.Y * proportionHeight);
                imgRect.Width = (int)(imageCutInfo.Width * proportionWidth);
                imgRect.Height = (int)(imageCutInfo.Height * proportionHeight);

                System.Drawing.Bitmap newImg = CutImage(img, imgRect);


                string dir = "data" + Path.DirectorySeparatorChar + "images" + Path.DirectorySeparatorChar + HttpContext.Current.Session.SessionID + Path.DirectorySeparatorChar;
                string filePath = Galbenia.Common.SystemInfo.AppBasePath + dir;
                if (!Directory.Exists(filePath)) Directory.CreateDirectory(filePath);

                // The "CutImage" prefix keeps results apart from "CutRAWImage" sources in the same
                // session folder.
                string imageKey = "CutImage" + Guid.NewGuid().ToString().Replace("-", string.Empty) + ".jpg";

                string imagePath = filePath + imageKey;
                newImg.Save(imagePath);
                newImg.Dispose();
                // Image.FromFile keeps the source file locked until it is disposed. This release
                // lets the folder later be cleared.
                img.Dispose();

                // This entry is keyed by the bare file name with no prefix, and that name is
                // returned as "key".
                HttpContext.Current.Session[imageKey] = imagePath;

                string imageUrl = WebUtils.AppRootPath + dir + imageKey;
                imageUrl = imageUrl.Replace(Path.DirectorySeparatorChar, '/');

                def["code"] = 1;
                def["imageUrl"] = imageUrl;
                def["key"] = imageKey;
            }
            catch (Exception ex)
            {
                def["code"] = 0;
                def["message"] = ex.Message;
            }
            return def;
        }

        /// <summary>
        /// 清空截图Session文件
        /// </summary>
        /// <param name="session"></param>
        public static void ClearSessionCacheDir(HttpSessionState session)
        {
            // Uses the session passed in rather than HttpContext.Current. DeleteDirectory only
            // empties the folder, so the folder itself is removed afterwards.
            string dir = "data" + Path.DirectorySeparatorChar + "images" + Path.DirectorySeparatorChar + session.SessionID + Path.DirectorySeparatorChar;
            string filePath = Galbenia.Common.SystemInfo.AppBasePath + dir;
            var dis = new DirectoryInfo(filePath);
            
            DeleteDirectory(dis);
            if (dis.Exists) dis.Delete();
        }

        public static void ClearCacheDir()
        {
            // Removes every session's folder under data/images and then the images folder itself.
            string dir = "data" + Path.DirectorySeparatorChar + "images" + Path.DirectorySeparatorChar;
            string filePath = Galbenia.Common.SystemInfo.AppBasePath + dir;
            var dis = new DirectoryInfo(filePath);

            DeleteDirectory(dis);
            if (dis.Exists) dis.Delete();
        }

        /// <summary>
        /// 递归删除目录
        /// </summary>
        /// <param name="dirInfo"></param>
        public static void DeleteDirectory(DirectoryInfo dirInfo)
        {
            // A missing directory returns silently. Files are deleted first, then each subfolder
            // is emptied recursively and removed, but dirInfo itself is left in place.
            if (!dirInfo.Exists) return;

            FileInfo[] filesInfos = dirInfo.GetFiles();
            foreach (var fileInfo in filesInfos)
            {
                fileInfo.Delete();
            }
            DirectoryInfo[] dirInfos = dirInfo.GetDirectories();
            foreach (var info in dirInfos)
            {
                DeleteDirectory(info);
                info.Delete();
            }
        }
    }
}
