/*
 * Renders a Flash image slideshow. `Pics` and `Links` are comma-separated lists whose entries are
 * trimmed, converted by `context.ConvertUrl` and paired by index. The links are URL-encoded, both
 * lists are joined with "|", and they go into a flashvars string with the size, the stop time and
 * fixed text and colour settings. A `Flash` object built from those values then writes the embed
 * markup. Defaults are 402×206 pixels and 4000 ms per image.
 */
using System;
using Galbenia.Web.Script.UI;

namespace Galbenia.Web.Script.Content
{
	/// <summary>
	/// 图片切换，图片增加链接属性
	/// </summary>
	public class ImageSlide : ContentTag
	{
		private int width = 402;

		private int height = 206;

		private int stopTime = 4000;

		private string pics;

		private string links;

		private string allowNetworking = "all";

		protected override void DoRender(HtmlTextWriter writer)
		{
			// `Pics` is checked first, then `CheckImageSrc` runs on the whole raw string, then
			// `Links` is checked. A missing attribute throws `MissingAttributeException` naming
			// it.
			if (string.IsNullOrEmpty(pics))
			{
				throw new MissingAttributeException("Pics");
			}
			Image.CheckImageSrc(pics);

			if (string.IsNullOrEmpty(links))
			{
				throw new MissingAttributeException("Links");
			}

			string[] picSrc = Split(pics);
			string[] picLinks = Split(links);

			// Example: Pics "a.jpg,b.jpg" with Links "x" gives counts 2 and 1, which throws.
			if (picSrc.Length != picLinks.Length)
			{
				throw new ScriptException(string.Format("Pics 的个数是 {0} 而 Links 的个数是 {1}", picSrc.Length, picLinks.Length));
			}

			//Url Encode

			for (int i = 0; i < picLinks.Length; i++)
			{
				// Encoding keeps any "&", "=" or "|" inside a link from being read as a separator
				// of the flashvars string.
				picLinks[i] = System.Web.HttpUtility.UrlEncode(picLinks[i]);
			}

			int ShowText = 0; //false
			
			// `ShowText` is fixed at 0, so the Flash height equals `height`. A value of 1 would
			// add 20 pixels for text.
			int text_height = ShowText == 1 ? height + 20 : height;
			string url = context.PageInfo.GetGalbeniaWebResourceUrl("UI/Flash/imageSlide.swf");

			string texts = "#";
			int btnPos = 4;
			string txtcolor = "000000";
			string bgcolor = "FFFFFF";
			string flashvars = string.Format("pics={0}&links={1}&texts={2}&borderwidth={3}&borderheight={4}&textheight=0&button_pos={5}&stop_time={6}&show_text={7}&txtcolor={8}&bgcolor={9}",
				string.Join("|", picSrc), string.Join("|", picLinks), texts, width, height, btnPos, stopTime, ShowText, txtcolor, bgcolor);

			Galbenia.Web.Html.Flash flash = new Galbenia.Web.Html.Flash(width, text_height, url, flashvars);
			flash.AllowNetworking = AllowNetworking;
			flash.Render(writer);
		}

		private string[] Split(string str)
		{
			// Empty entries are kept, so "a.jpg,,b.jpg" yields three entries and the middle one is
			// converted from "".
			string[] ret = str.Split(',');
			for (int i = 0; i < ret.Length; i++)
			{
				ret[i] = context.ConvertUrl(ret[i].Trim());
			}
			return ret;
		}
		/// <summary>
		/// 宽度
		/// </summary>
		public int Width
		{
			get { return width; }
			set { width = value; }
		}
		/// <summary>
		/// 高度
		/// </summary>
		public int Height
		{
			get { return height; }
			set { height = value; }
		}
		/// <summary>
		/// 停留时间 毫秒
		/// </summary>
		public int StopTime
		{
			get { return stopTime; }
			set { stopTime = value; }
		}
		public string Pics
		{
			get { return pics; }
			set { pics = value; }
		}
		public string Links
		{
			get { return links; }
			set { links = value; }
		}

		public string AllowNetworking {
			get {
				return allowNetworking;
			}
			set {
				allowNetworking = value;
			}
		}
	}
}
