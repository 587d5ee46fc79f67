/*
 * Builds the text for a page telling the user the client database is missing or older than
 * required, using the Version and Required query values. The results go into Context under
 * IEOption, Cause and RetryText.
 */
using System;
using System.Web;
using Galbenia.Web.Script;

namespace Galbenia.Web.UI.Silverlight
{
	/// <summary>
	/// 用来安装一个客户端数据库
	/// </summary>
	public class ClientDbSetup : Page
	{
		public override void Initialize()
		{
			base.Initialize();

			Version os = Environment.OSVersion.Version;

			string cause = "星河客户端数据库 ";
			string current = Request.QueryString["Version"];
			string retryText = null;
			if (string.IsNullOrEmpty(current))
			{
				cause += "没有安装";
				retryText = "关闭窗口并重试";  // 安装程序会自动下次关闭时打开窗口，因此用重试比较合适。
			}
			else
			{
				// Both query values come from the URL and are HTML-encoded before they go into the
				// message.
				cause += string.Format("当前版本“{0}”低于要求的“{1}”", HttpUtility.HtmlEncode(current), HttpUtility.HtmlEncode(Request.QueryString["Required"]));
				retryText = "关闭浏览器后重试";  // 安装程序会自动下次关闭时打开窗口，如果不关闭窗口的话，要用户关闭浏览器重试。
			}
			string iEOption = string.Empty;
			// IE 7 and later also get a link to an extra settings page; every other browser gets
			// an empty string.
			if (Request.Browser.IsBrowser("IE") && Request.Browser.MajorVersion >= 7)
			{
				iEOption = "<span class=\"dot\">■</span><a href=\"IEOption.gspx\" target=\"_blank\">IE7、IE8用户请点这里查看需要的额外设置，否则安装后无法正常使用</a><br /><br />";
			}
			Context["IEOption"] = iEOption;
			Context["Cause"] = cause;
			Context["RetryText"] = retryText;
		}
	}
}
