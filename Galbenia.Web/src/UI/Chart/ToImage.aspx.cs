/*
 * Page that sends the request body back to the client as a downloadable PNG file.
 */
using System;
using System.IO;
using Galbenia.Web.Script;

namespace Galbenia.Web.UI.Chart
{
	/// <summary>
	/// ToImage 的摘要说明
	/// </summary>
	public class ToImage : FileContent
	{
		public override void Initialize()
		{
			base.Initialize();

			//重新定义页面
			System.Web.HttpResponse res = Response;
			res.Clear();

			res.ContentType = "image/x-png";
			
			String title = Request.QueryString["Title"]; 
			// Without a Title query value, the file is named after the current local time, as
			// year_month_day-hour_minute_second. A given title is URL-encoded before use in the
			// header.
			if(String.IsNullOrEmpty(title))
			{
				title = DateTime.Now.ToString("yyyy_MM_dd-HH_mm_ss");
			}
			else
			{
				title = System.Web.HttpUtility.UrlEncode(title);
			}
			String filename = title + ".png";

			res.AppendHeader("content-disposition", "attachment; filename=" + filename);

			Stream stm = Request.InputStream; 

			Byte[] buffer = new Byte[102400];          //100k buffer

			Int32 len;

			// Copies the body in chunks of up to 100 KB until Read returns 0, whatever the body's
			// length.
			while(true)
			{
				len = stm.Read(buffer, 0, buffer.Length);
				if(len > 0)
				{
					res.OutputStream.Write(buffer, 0, len);
				}
				else
				{
					break;
				}
			}

			this.End();
		}
	}
}
