/*
 * InsertImg is the editor's image dialog page. It exposes whether uploads are enabled, and its web
 * method hands the posted file to the uploader configured in Settings. HtmlEditorUploader accepts
 * only .gif, .jpg and .png names, saves the file under data\images\<SessionID>\ with the client's
 * name minus some symbols, and returns the escaped URL.
 */
using System;
using System.IO;
using System.Linq;
using System.Web;
using System.Text.RegularExpressions;
using Galbenia.Web.Common;
using Galbenia.Web.Script;
using Galbenia.Web.Validation.Validators;
using Galbenia.Web.Ajax;


namespace Galbenia.Web.UI.HtmlEditor
{
	public class InsertImg : Page
	{
		public override void Initialize()
		{
			base.Initialize();

			//读取图片选择是否显示选项卡
			Context["enableUploadImage"] = Settings.HtmlEditorEnableUploadImage;
		}

		[WebMethod]
		public string SaveData(EditorFileInfo fileInfo)
		{
			return Settings.HtmlEditorUploader.SaveData(fileInfo);
		}

		public class EditorFileInfo
		{
			/// <summary>
			/// NotEmpty validates the posted file before SaveData runs.
			/// </summary>
			[NotEmpty]
			public HttpPostedFile Filedata;
		}
	}
}


namespace Galbenia.Web.UI.HtmlEditor
{
	public class HtmlEditorUploader : IHtmlEditorUploader
	{
		/// <summary>
		/// 保存上传的二进制数据到服务器
		/// </summary>
		/// <param name="fileInfo"></param>
		/// <returns>成功返回图片路径，不成功返回null</returns>
		public string SaveData(InsertImg.EditorFileInfo fileInfo)
		{
			HttpPostedFile file = fileInfo.Filedata;
			if (file.ContentLength == 0)
			{
				throw new Exception("上传的文件不存在或没有内容");
			}
			

            // The extension is checked before any folder is created, and a rejected file throws
            // out of SaveData.
            string dirFile = CheckPostedFileExtentions(file);
            string dir = "data\\images\\" + HttpContext.Current.Session.SessionID + "\\";
            string path = Galbenia.Common.SystemInfo.AppBasePath + dir;
            if (!Directory.Exists(path))
            {
				Directory.CreateDirectory(path);
			}

			// Removes @ # $ % ^ & * !, so "a#b!.jpg" becomes "ab.jpg". A later upload with the
			// same cleaned name in the same session uses the same path.
			dirFile = Regex.Replace(dirFile, @"@|#|\$|%|\^|&|\*|\!", "");

			if (string.IsNullOrEmpty(dirFile)) dirFile = "null";

			var saveDir = Path.Combine(path, dirFile);

			file.SaveAs(saveDir);

			// Backslashes become slashes and the name is escaped, so "my photo.jpg" becomes
			// "my%20photo.jpg" after the app root and folder.
			return WebUtils.AppRootPath + (dir.Replace('\\', '/')) + Uri.EscapeDataString(dirFile);
		}

		/// <summary>
		/// 文件类型过滤
		/// </summary>
		/// <param name="file"></param>
		/// <returns></returns>
		public static string CheckPostedFileExtentions(HttpPostedFile file)
		{
			// GetFileName keeps only the last part of a client-sent path. The lowercased extension
			// lets ".JPG" pass, while ".jpeg" is rejected.
			string fileName = Path.GetFileName(file.FileName);
			string exten = Path.GetExtension(fileName).ToLower();
			var exts = new[] { ".gif", ".jpg", ".png" };
			bool ok = false;
			foreach (string ext in exts)
			{
				if (exten == ext)
				{
					ok = true;
					break;
				}
			}

			if (!ok)
			{
				throw new InvalidOperationException(string.Format("图片上传只支持“{0}”格式的文件", string.Join(" ", exts)));
			}
			return fileName;
		}
	}
}
