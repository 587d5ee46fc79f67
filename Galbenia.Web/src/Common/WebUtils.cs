/*
 * Static helpers for ASP.NET pages. They build application-root URLs and reach session state,
 * falling back to a shared mock when no HttpContext exists. They also do %u-style escaping, log
 * request errors and shutdown reasons, read private HttpRuntime members by reflection, resolve the
 * client IPv4 address, handle If-Modified-Since and cache headers, and build attachment file
 * names. Most members read HttpContext.Current, so they need a live request.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.Web;
using System.Web.UI;
using System.Reflection;
using Galbenia.Logging;
using Galbenia.Web.Script;
using System.Text.RegularExpressions;

namespace Galbenia.Web.Common
{
	public static class WebUtils
	{
		public static string AppRootPath
		{
			get
			{
				// Always ends in "/". At the site root "/" is returned as is, while "/shop"
				// becomes "/shop/".
				string vp = HttpRuntime.AppDomainAppVirtualPath;
				return (vp.Equals(cRoot)) ? vp : vp + cRoot;
			}
		}

		private const string cRoot = "/";
		/// <summary>
		/// One static instance is shared by all threads. It is created lazily, and only used when
		/// no HttpContext exists. Setting it does not override a real session.
		/// </summary>
		private static ISessionGateway mockSession;
		public static ISessionGateway CurrentSession
		{
			get
			{
				HttpContext context = HttpContext.Current;
				if (context != null)
				{
					// A new wrapper is created on every read.
					return new SessionGateway(context.Session);
				}
				if (mockSession == null)
				{
					mockSession = new MockSessionGateway();
				}
				return mockSession;
			}
			set { mockSession = value; }
		}

		/// <summary>
		/// URL 编码
		/// </summary>
		public static string Escape(string str)
		{
			if (str == null) return string.Empty;
			StringBuilder rs = new StringBuilder();
			for (int i = 0; i < str.Length; i++)
			{
				char ch = str[i];
				int code = ch;

				// Characters above 127 become "%u" plus four hex digits, so U+4E2D becomes
				// "%u4E2D". ASCII letters, digits and - _ / \ . stay as they are. Everything else
				// becomes %XX, so a space becomes "%20".
				if (code > 127)
					rs.Append("%u").Append(code.ToString("X4"));
				else if (char.IsLetterOrDigit(ch) ||
					ch == '-' || ch == '_' || ch == '/' || ch == '\\' || ch == '.')
					rs.Append(ch);
				else
					rs.Append(Uri.HexEscape(ch));
			}
			return rs.ToString();
		}

		/// <summary>
		/// URL 解码
		/// </summary>
		public static string Unescape(string str)
		{
			if (str == null) return string.Empty;
			StringBuilder rs = new StringBuilder();
			int len = str.Length;
			int p = 0;
			while (p != len)
			{
				// Only %XX pairs are decoded. Because 'u' is not a hex digit, a "%u4E2D" sequence
				// is not recognised and is copied through character by character. HexUnescape
				// advances p past the three characters it consumes.
				if (Uri.IsHexEncoding(str, p))
					rs.Append(Uri.HexUnescape(str, ref p));
				else
					rs.Append(str[p++]);
			}
			return rs.ToString();
		}

		internal static string ConvertUrl(string url, string rootPath)
		{
			if (url != null)
			{
				url = url.Trim();
				if (url.StartsWith("~/")) //"~/" 表示相对于 app 的根目录
				{
					// For example "~/img/a.png" with rootPath "lib/" under "/shop" becomes
					// "/shop/lib/img/a.png", and a null rootPath adds nothing. Other URLs come
					// back trimmed, and null stays null.
					return AppRootPath + rootPath + url.Substring(2);
				}
			}
			return url;
		}

		public static string ConvertUrl(string url)
		{
			return ConvertUrl(url, null);
		}

		public static void LogError(string message, Exception ex)
		{
			InternalUtils.LogError(message, ex, HttpContext.Current.Request);
		}

		public static void LogApplicationError()
		{
			HttpContext context = HttpContext.Current;
			if (context == null) return;

			Exception error = context.Error;
			// Page errors arrive wrapped in HttpUnhandledException, so the inner exception is
			// logged instead.
			if (error is HttpUnhandledException && error.InnerException != null)
				error = error.InnerException;
			Exception logEx = error;
			// A 404 is logged with its message only, without the exception and stack.
			if (error is HttpException && ((HttpException)error).GetHttpCode() == 404)
			{
				logEx = null;
			}
			Log.Error(context.Request.RawUrl + " 出错：" + error.Message, logEx);
		}

		public static void LogApplicationEnd()
		{
			Cuid.LogEnd();

			// Reads HttpRuntime's private static _theRuntime and then its private shutdown message
			// and stack by name. There is no catch, so a missing member throws out of this method.
			HttpRuntime runtime = (HttpRuntime)typeof(HttpRuntime).InvokeMember("_theRuntime",
				BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.GetField, null, null, null);
			if (runtime == null) return;

			string shutDownMessage = (string)runtime.GetType().InvokeMember("_shutDownMessage",
				BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.GetField, null, runtime, null);

			string shutDownStack = (string)runtime.GetType().InvokeMember("_shutDownStack",
				BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.GetField, null, runtime, null);

			string msg = string.Format("[AE] {0}\r\n{1}", shutDownMessage, shutDownStack);
			Log.Info(msg);
		}

		public static void StopMonitorDataDirs()
		{
			try
			{
				// Each step of the reflection chain can fail, including with a null result. Every
				// such failure lands in the catch below and is logged, not rethrown.
				PropertyInfo pi = typeof(HttpRuntime).GetProperty("FileChangesMonitor",
				  BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Public);
				object fcm = pi.GetValue(null, null);

				FieldInfo fi = fcm.GetType().GetField("_dirMonSubdirs",
				  BindingFlags.Instance | BindingFlags.IgnoreCase | BindingFlags.NonPublic);
				object dirm = fi.GetValue(fcm);

				MethodInfo mi = dirm.GetType().GetMethod("StopMonitoring",
					BindingFlags.Instance | BindingFlags.NonPublic);
				mi.Invoke(dirm, new object[] { });
				Log.Info("[AS] StopMonitorDataDirs 成功");
			}
			catch (Exception ex)
			{
				Log.Error("[AS] StopMonitorDataDirs 失败", ex);
			}
		}

		public static string GetIP()
		{
			HttpRequest request = HttpContext.Current.Request;
			string userIP = request.ServerVariables["HTTP_X_FORWARDED_FOR"];

			//如果代理服务器

			if (string.IsNullOrEmpty(userIP))
			{
				userIP = request.ServerVariables["REMOTE_ADDR"];
			}
			else
			{
				//查询的HTTP_x_forward_for不是有效的ip地址将不返回任何内容;

				if (userIP.IndexOf(".", System.StringComparison.Ordinal) == -1)
				{
					userIP = "";
				}
				else if (userIP.IndexOf(",", System.StringComparison.Ordinal) != -1)
				{
					//返回一个单址,比如==> 192.168.1.1,192.168.1.2

					userIP = userIP.Replace(" ", "").Replace("'", "");

					string[] ips = userIP.Split(",".ToCharArray());

					userIP = ips[ips.Length - 1].Replace(";", "");

				}

			}

			// When both server variables give nothing, request.UserHostAddress is the last source.
			if (string.IsNullOrEmpty(userIP))
			{
				userIP = request.UserHostAddress;

			}

			Regex regex = new Regex(@"^((2[0-4]\d|25[0-5]|[01]?\d\d?)\.){3}(2[0-4]\d|25[0-5]|[01]?\d\d?)$");
			if (!string.IsNullOrEmpty(userIP) && regex.IsMatch(userIP))
			{
				return userIP;
			}
			return "127.0.0.1";

		}

		public static bool IsRequestNotModified(HttpContext context, DateTime lastModifiedTime)
		{
			string ifModifiedSince = context.Request.Headers["If-Modified-Since"];
			if (ifModifiedSince != null)
			{
				// Drops a trailing ";length=..." part that some clients append to the date.
				int pos = ifModifiedSince.IndexOf(';');
				if (pos > 0)
				{
					ifModifiedSince = ifModifiedSince.Substring(0, pos);
				}
				DateTime ifModifiedTime;
				if (DateTime.TryParse(ifModifiedSince, out ifModifiedTime))
				{
					// HTTP dates carry whole seconds, so lastModifiedTime is truncated first. A
					// last-modified time of 12:00:05.700 becomes 12:00:05, and a header of
					// 12:00:05 then yields 304. Only the status is set; the caller must stop
					// writing the body.
					if (ifModifiedTime >= lastModifiedTime.AddTicks(-(lastModifiedTime.Ticks % TimeSpan.TicksPerSecond)))
					{
						context.Response.StatusCode = 304;
						return true;
					}
				}
			}
			return false;
		}

		public static void SetCacheLastModified(HttpContext context, DateTime lastModifiedTime, bool neverExpires)
		{
			// Cache headers are set only when the time is already in the past, compared in UTC. A
			// future time leaves the response untouched.
			if (lastModifiedTime.ToUniversalTime() < DateTime.UtcNow)
			{
				HttpCachePolicy cache = context.Response.Cache;
				cache.SetCacheability(HttpCacheability.Public);
				cache.SetLastModified(lastModifiedTime);
				if (neverExpires)
				{
					cache.SetExpires(DateTime.Now.AddYears(1));
					cache.SetValidUntilExpires(true);
				}
			}
		}

		public static string EncodeAttachmentFileName(string fileName)
		{
			HttpRequest request = HttpContext.Current.Request;
			HttpBrowserCapabilities browser = request.Browser;
			// IE gets the name URL-encoded as UTF-8, Firefox gets it quoted, and other browsers
			// get it raw. The result is a Content-Disposition value.
			if (browser.Browser == "IE" || browser.Browser == "InternetExplorer")
			{
				fileName = HttpUtility.UrlEncode(fileName, Encoding.UTF8);
			}
			else if (browser.Browser == "Firefox")
			{
				fileName = "\"" + fileName + "\"";
			}
			return string.Format("attachment;filename={0}", fileName);
		}
	}
}
