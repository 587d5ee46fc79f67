using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using System.Web;
using System.Web.SessionState;
using Galbenia.Logging;
using Galbenia.Web.Ajax;
using Galbenia.Web.Configuration;
using Galbenia.Web.Script;

namespace Galbenia.Web.Common
{
	/// <summary>
	/// 框架内部使用的工具方法。
	/// </summary>
	internal static class InternalUtils
	{
		private const string PageParamsName = "pageParams";
		private static readonly Dictionary<Assembly, DateTime> assemblyTimes = new Dictionary<Assembly, DateTime>();
		private static Encoding defaultEncoding;

		/// <summary>
		/// The encoding named by galbenia.web/pages defaultEncodingName (gb2312 by default).
		/// </summary>
		internal static Encoding DefaultEncoding
		{
			get
			{
				if (defaultEncoding == null)
					defaultEncoding = Encoding.GetEncoding(GalbeniaWebSection.ApplicationSettings.DefaultEncodingName);
				return defaultEncoding;
			}
		}

		/// <summary>
		/// Disposes target when it is IDisposable; a failure there is logged, not thrown, so it
		/// does not hide the result or error of methodName.
		/// </summary>
		internal static void CheckDispose(object target, string methodName)
		{
			IDisposable disposable = target as IDisposable;
			if (disposable == null)
				return;
			try
			{
				disposable.Dispose();
			}
			catch (Exception ex)
			{
				Log.Error(string.Format("{0}.{1} 调用后释放对象出错", target.GetType().FullName, methodName), ex);
			}
		}

		/// <summary>
		/// "a=1&amp;b=x%20y"; null values give an empty value.
		/// </summary>
		internal static string DictionaryToQueryString(IDictionary<string, object> dict)
		{
			StringBuilder sb = new StringBuilder();
			foreach (KeyValuePair<string, object> pair in dict)
			{
				if (sb.Length > 0)
					sb.Append('&');
				sb.Append(HttpUtility.UrlEncode(pair.Key)).Append('=');
				if (pair.Value != null)
					sb.Append(HttpUtility.UrlEncode(Convert.ToString(pair.Value, CultureInfo.InvariantCulture)));
			}
			return sb.ToString();
		}

		/// <summary>
		/// The page or query parameters as JSON, for the logs.
		/// </summary>
		internal static string FormatPageParams(IDictionary<string, object> pageParams)
		{
			return JavaScriptSerializer.SerializeInternal(pageParams);
		}

		/// <summary>
		/// The JSON page parameters of the request ("pageParams" in the query string or form).
		/// </summary>
		internal static string GetPageParams(HttpRequest request)
		{
			return request[PageParamsName];
		}

		/// <summary>
		/// The last write time of the assembly file, read once per assembly (dynamic assemblies
		/// give the time they were first asked for).
		/// </summary>
		internal static DateTime GetAssemblyModifiedTime(Assembly assembly)
		{
			lock (assemblyTimes)
			{
				DateTime time;
				if (!assemblyTimes.TryGetValue(assembly, out time))
				{
					string location = assembly.IsDynamic ? null : assembly.Location;
					time = !string.IsNullOrEmpty(location) && File.Exists(location) ? File.GetLastWriteTime(location) : DateTime.Now;
					// Last-Modified carries whole seconds only.
					time = new DateTime(time.Year, time.Month, time.Day, time.Hour, time.Minute, time.Second, time.Kind);
					assemblyTimes.Add(assembly, time);
				}
				return time;
			}
		}

		/// <summary>
		/// A number that changes with the time, used as "v=" in resource URLs: the seconds since
		/// 2000-01-01.
		/// </summary>
		internal static int GetVersionTag(DateTime time)
		{
			return (int)(time - new DateTime(2000, 1, 1)).TotalSeconds;
		}

		/// <summary>
		/// "IE 8.0", "Chrome 56.0" ... of the current request; empty outside a request.
		/// </summary>
		internal static string GetBrowserNameVersion()
		{
			HttpContext context = HttpContext.Current;
			if (context == null || context.Request.Browser == null)
				return string.Empty;
			HttpBrowserCapabilities browser = context.Request.Browser;
			return browser.Browser + " " + browser.Version;
		}

		/// <summary>
		/// A MessageException (anywhere in the inner chain) carries a message for the user, not a
		/// fault.
		/// </summary>
		internal static bool GetIsMessageException(this Exception ex)
		{
			for (Exception e = ex; e != null; e = e.InnerException)
			{
				if (e is MessageException)
					return true;
			}
			return false;
		}

		/// <summary>
		/// Session data that an older build of the product stored and this build cannot read: a
		/// SerializationException, or an InvalidCastException between two loads of one type
		/// (its message starts with "[A]").
		/// </summary>
		internal static bool GetIsSessionException(this Exception ex)
		{
			for (Exception e = ex; e != null; e = e.InnerException)
			{
				if (e is SerializationException)
					return true;
				if (e is InvalidCastException && e.Message != null && e.Message.StartsWith("[A]", StringComparison.Ordinal))
					return true;
			}
			return false;
		}

		/// <summary>
		/// Messages for the user and aborted requests are not logged as errors.
		/// </summary>
		internal static bool NeedLog(Exception ex)
		{
			if (ex is System.Threading.ThreadAbortException || ex is AbortException)
				return false;
			return !GetIsMessageException(ex);
		}

		/// <summary>
		/// A file-name-safe form of a profile key: characters not allowed in file names become "_".
		/// </summary>
		internal static string GetProfileId(string profileKey)
		{
			if (string.IsNullOrEmpty(profileKey))
				return null;
			char[] invalid = Path.GetInvalidFileNameChars();
			StringBuilder sb = new StringBuilder(profileKey.Length);
			foreach (char c in profileKey)
				sb.Append(Array.IndexOf(invalid, c) >= 0 || c == ' ' ? '_' : c);
			return sb.ToString();
		}

		/// <summary>
		/// The session variable as text; null without a name, a request or a session.
		/// </summary>
		internal static string GetSessionVarStr(string sessionVarName)
		{
			if (string.IsNullOrEmpty(sessionVarName))
				return null;
			HttpContext context = HttpContext.Current;
			HttpSessionState session = context == null ? null : context.Session;
			if (session == null)
				return null;
			object value = session[sessionVarName];
			return value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// SQL debugging is on for the session after a local request with DebugSql=1.
		/// </summary>
		internal static bool IsDebuggingSql(HttpContext context)
		{
			return context != null && context.Session != null && context.Session["__DebugSql"] != null;
		}

		/// <summary>
		/// "Ctrl+Shift+S", "F5", "Alt+F4"; None gives an empty string.
		/// </summary>
		internal static string ShortcutToString(Shortcut shortcut)
		{
			if (shortcut == Shortcut.None)
				return string.Empty;
			int value = (int)shortcut;
			StringBuilder sb = new StringBuilder();
			if ((value & 0x20000) != 0)
				sb.Append("Ctrl+");
			if ((value & 0x10000) != 0)
				sb.Append("Shift+");
			if ((value & 0x40000) != 0)
				sb.Append("Alt+");
			int key = value & 0xFFFF;
			if (key >= 0x70 && key <= 0x7B)
				sb.Append('F').Append(key - 0x6F);
			else if (key == 0x2D)
				sb.Append("Ins");
			else if (key == 0x2E)
				sb.Append("Del");
			else
				sb.Append((char)key);
			return sb.ToString();
		}

		/// <summary>
		/// Logs ex with the request's URL, form and client address (and the session id).
		/// </summary>
		internal static void LogError(string message, Exception ex, HttpRequest request)
		{
			LogError(message, ex, request, null);
		}

		internal static void LogError(string message, Exception ex, HttpRequest request, HttpSessionState session)
		{
			StringBuilder sb = new StringBuilder(message);
			if (request != null)
			{
				sb.Append("\r\nUrl: ").Append(request.RawUrl);
				sb.Append("\r\nIP: ").Append(request.UserHostAddress);
				if (request.HttpMethod == "POST" && request.Form.Count > 0)
					sb.Append("\r\nForm: ").Append(request.Form.ToString());
			}
			if (session != null)
				sb.Append("\r\nSessionID: ").Append(session.SessionID);
			Log.Error(sb.ToString(), ex);
		}
	}
}
