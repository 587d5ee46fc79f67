/*
 * Serves resource requests over HTTP: the query string names a resource, ResourceManager returns a
 * ResourceItem for it, and ProcessRequest writes that item with Last-Modified caching and optional
 * gzip. All state is static (the assembly cache, the resource manager and an optional loader), so
 * every request served by the reusable handler shares it. GetAssembly loads assemblies on demand
 * under a lock and registers each one through its AssemblyRegistrationAttribute. GetLocalFilePath
 * maps an assembly to a configured directory on disk and keeps every lookup inside that directory.
 * Lookup failures become an HttpException 404 after the current response status is set.
 */
namespace Galbenia.Web.Handlers
{
	using System;
	using System.Collections;
	using System.IO;
	using System.Reflection;
	using System.Web;
	using System.Web.SessionState;
	using Galbenia.Common;
	using Galbenia.Web.Common;
	using Galbenia.Web.Configuration;
	using Galbenia.Web.Script;
	using Galbenia.Web.Script.Internal;

	/// <summary>
	/// 资源处理类。静态资源(.js, .jpg, .htm, .css...)和动态页面(.gspx)资源请求(Request)均由该类完成请求处理。
	/// </summary>
	public class ResourceHandler : IHttpHandler
	{
		/// <summary>
		/// Maps an assembly name to its loaded Assembly; the synchronized wrapper is also the
		/// object GetAssembly locks on.
		/// </summary>
		private static readonly Hashtable assemblyCache;
		private static readonly ResourceManager resourceManager;
		/// <summary>
		/// When this is null, GetAssembly falls back to Assembly.Load.
		/// </summary>
		private static IAssemblyLoader assemblyLoader;

		/// <summary>
		/// Runs once, before the first use of the type, so Platform.Init has run before any request
		/// is handled.
		/// </summary>
		static ResourceHandler()
		{
			assemblyCache = Hashtable.Synchronized(new Hashtable());
			resourceManager = new ResourceManager();

			Platform.Init();
		}

		#region Insides

		internal static Hashtable AssemblyCache
		{
			get { return assemblyCache; }
		}
		internal static IAssemblyLoader AssemblyLoader
		{
			get { return ResourceHandler.assemblyLoader; }
			set { ResourceHandler.assemblyLoader = value; }
		}

		internal static ResourceManager ResourceManager
		{
			get { return resourceManager; }
		}
		#endregion

		#region IHttpHandler
		/// <summary>
		/// True lets ASP.NET reuse one instance across requests; the handler keeps no per-instance
		/// fields, only static ones.
		/// </summary>
		bool IHttpHandler.IsReusable { get { return true; } }

		/// <summary>
		/// Takes the path from query key r, or else from the first query-string value; any
		/// non-empty v marks the response as never expiring, e.g. ?v=123&amp;r=Lib/a.js gives path
		/// Lib/a.js with neverExpires true.
		/// </summary>
		void IHttpHandler.ProcessRequest(HttpContext context)
		{
			HttpRequest request = context.Request;

			string path = request.QueryString["r"];
			if (string.IsNullOrEmpty(path))
			{
				// may be .jpg, .css, .js, .gspx, .lib... files
				if (request.QueryString.Count > 0)
				{
					path = request.QueryString[0];
				}
			}

			if (string.IsNullOrEmpty(path))
			{
				// Throw404 always throws, so an empty path never reaches the try block.
				Throw404();
			}
			try
			{
				ProcessRequest(context, ConverPath(path), !string.IsNullOrEmpty(request.QueryString["v"]));
			}
			catch (Exception e)
			{
				// The error is logged together with the request and then rethrown, so a 404
				// HttpException keeps its status for ASP.NET.
				InternalUtils.LogError("资源请求出错", e, request);
				throw;
			}
		}

		/// <summary>
		/// Paths without .. are returned unchanged. Otherwise the path is resolved against the
		/// process's current directory, the directory prefix plus one separator is removed, and
		/// separators become '/', e.g. current dir C:\app with a/../b/c.js gives C:\app\b\c.js and
		/// then b/c.js.
		/// </summary>
		private static string ConverPath(string path)
		{
			if (!path.Contains(".."))
			{
				return path;
			}
			path = Path.GetFullPath(path);
			// 去掉unittest/XXX/
			string dir = Path.GetDirectoryName(Path.GetFullPath("1.2"));
			path = path.Remove(0, dir.Length + 1);
			return path.Replace(Path.DirectorySeparatorChar, '/');
		}
		#endregion

		/// <summary>
		/// Assembly-backed items use conditional GET: when WebUtils.IsRequestNotModified reports
		/// the item unchanged since LastModifiedTime, processed is false and no body is written;
		/// otherwise Last-Modified headers are set. Other items are marked no-store and always
		/// written. The item's ResourceProcessor runs in both cases, before the body.
		/// </summary>
		internal static void ProcessRequest(HttpContext context, string path, bool neverExpires)
		{
			HttpResponse response = context.Response;

			// Clears anything already buffered before this handler writes its headers and content.
			response.Clear();

			// 查看资源是否已经加载，如果已经加载，则返回该资源；否则解析路径加载之
			ResourceItem item = resourceManager.GetItem(context, path);
			bool processed = true;

			if (item.IsInAssembly)
			{

				processed = !WebUtils.IsRequestNotModified(context, item.LastModifiedTime);
				if (processed)
				{
					// 发给浏览器的Response中添加给定的header
					WebUtils.SetCacheLastModified(context, item.LastModifiedTime, neverExpires);
				}
			}
			else
			{
				response.Cache.SetNoStore();
			}

			if (item.ResourceProcessor != null)
			{
				item.ResourceProcessor.Process(context, path);
			}

			if (processed)
			{
				response.ContentType = item.ContentType;

				// in .config, enableDebugJs = false
				bool supportIE6 = !GalbeniaWebSection.ApplicationSettings.EnableDebugJs;

				// gzip needs both the item's own flag and the browser check; the supportIE6
				// argument is true when EnableDebugJs is false.
				if (item.CompressionEnabled && IsCompressionEnabled(context, supportIE6))
				{
					response.AddHeader("Content-encoding", "gzip");
					item.GzipContent.WriteTo(response.OutputStream);
				}
				else
				{
					item.Content.WriteTo(response.OutputStream);
				}
			}
		}

		/// <summary>
		/// Requires gzip in Accept-Encoding. Without supportIE6, IE 6 and older never get gzip;
		/// with it, a browser reporting major version 6 on WinXP or WinNT is also allowed, e.g. IE
		/// 6 on WinXP gives true and IE 5 on WinXP gives false.
		/// </summary>
		public static bool IsCompressionEnabled(HttpContext context, bool supportIE6)
		{
			HttpRequest request = context.Request;
			HttpBrowserCapabilities browserInfo = request.Browser;
			if (!supportIE6)
			{
				return IsGZipEncodingInAcceptList(request.Headers["Accept-encoding"]) // if browser supports gzip?
					&& !(browserInfo.IsBrowser("IE") && browserInfo.MajorVersion <= 6); // if the browser is IE6 or less?
			}
			else
			{
				return IsGZipEncodingInAcceptList(request.Headers["Accept-encoding"]) // if browser supports gzip?
					&& (!(browserInfo.IsBrowser("IE") && browserInfo.MajorVersion <= 6) || (browserInfo.MajorVersion == 6 && IsSupportedPlatform(browserInfo.Platform))); // if the browser is IE6 or less?
			}
		}

		private static bool IsSupportedPlatform(string platform)
		{
			return platform == "WinXP" || platform == "WinNT";
		}

		/// <summary>
		/// 工具方法，判断Request.ServerVariables["All_RAW"]中的“Acept-encoding”的内容中是否包含“gzip”.
		/// </summary>
		/// <param name="acceptEncodingHeader">可以传"Request.Headers["Accept-encoding"]"</param>
		public static bool IsGZipEncodingInAcceptList(string acceptEncodingHeader)
		{
			// Each comma-separated token is lowercased and trimmed and must equal gzip exactly:
			// "GZIP, deflate" gives true, "gzip;q=1.0" gives false, and a null or empty header
			// gives false.
			if (!string.IsNullOrEmpty(acceptEncodingHeader))
			{
				string[] tmpV = acceptEncodingHeader.ToLowerInvariant().Split(',');
				for (int i = 0; i < tmpV.Length; i++)
				{
					if ("gzip" == tmpV[i].Trim())
					{
						return true;
					}
				}
			}
			return false;
		}

		#region Local Path

		/// <summary>
		/// 是否是本地文件路径。
		/// </summary>
		internal static string GetLocalFilePath(string assemblyName, string fullFilename)
		{
			// Looks up the assembly's directory in the AssemblyResourcePaths setting; a missing
			// setting, a missing entry or a missing file yields null.
			Hashtable hashtable = GalbeniaWebSection.ApplicationSettings.AssemblyResourcePaths;
			if (hashtable != null)
			{
				string basePath = (string)hashtable[assemblyName];
				if (basePath != null)
				{
					// A relative directory is resolved against the application base directory.
					if (!Path.IsPathRooted(basePath))
					{
						basePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, basePath); // equivalents to "Server.MapPath(basePath)";
					}
					fullFilename = fullFilename.Replace('/', Path.DirectorySeparatorChar);
					// The root and the combined path are both normalized with GetFullPath, so ..
					// segments collapse before the containment check: root C:\res with
					// a/../../x.js becomes C:\x.js, which fails IsInsideDirectory and returns
					// null.
					string rootPath = Path.GetFullPath(basePath);
					basePath = Path.Combine(rootPath, fullFilename);
					basePath = Path.GetFullPath(basePath);
					if (!IsInsideDirectory(basePath, rootPath))
					{
						return null;
					}
					if (File.Exists(basePath))
					{
						// An existing file is returned only after its on-disk name passes the case
						// check.
						CheckFilenameConsistent(basePath, fullFilename);
						return basePath;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Exactly one separator is appended to the directory before the case-insensitive prefix
		/// test, so C:\res2\a.js is not counted as inside C:\res.
		/// </summary>
		private static bool IsInsideDirectory(string path, string directory)
		{
			string dir = directory.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
			return path.StartsWith(dir, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Gets the real file name by listing the directory with the file name as the search
		/// pattern; anything other than one match throws InvalidOperationException. The real path
		/// must end with the requested name in the same case, e.g. a request for Lib/App.js against
		/// lib/app.js on disk throws a ScriptException that names both.
		/// </summary>
		private static void CheckFilenameConsistent(string path, string fullFilename)
		{
			string[] files = Directory.GetFiles(Path.GetDirectoryName(path), Path.GetFileName(path));
			if (files.Length != 1)
			{
				throw new InvalidOperationException();
			}

			string file = files[0];
			if (!file.EndsWith(fullFilename))
			{
				file = file.Substring(file.Length - fullFilename.Length);
				throw new ScriptException(string.Format("调用地址中“{0}”应与实际文件名“{1}”保持大小写一致",
					fullFilename.Replace(Path.DirectorySeparatorChar, '/'),
					file.Replace(Path.DirectorySeparatorChar, '/')));
			}
		}
		#endregion

		/// <summary>
		/// Embedded resources are named assemblyName/fullFilename; that name is returned through
		/// resourcePath, and a missing resource becomes a 404 that names it.
		/// </summary>
		internal static Stream LoadResourceStream(Assembly assembly, string assemblyName, string fullFilename, out string resourcePath)
		{
			resourcePath = assemblyName + "/" + fullFilename;
			Stream content = ResourceUtils.LoadResourceStream(assembly, resourcePath);
			if (content == null)
			{
				ThrowUnknownResource(resourcePath);
			}

			return content;
		}

		internal static void ThrowUnknownResource(string resourceName)
		{
			Throw404("资源“{0}”没找到", resourceName);
		}

		/// <summary>
		/// Calls Register on the first AssemblyRegistrationAttribute declared directly on the
		/// assembly, if it has one.
		/// </summary>
		private static void RegisterAssembly(Assembly assembly)
		{
			AssemblyRegistrationAttribute[] attrs = (AssemblyRegistrationAttribute[])assembly.GetCustomAttributes(typeof(AssemblyRegistrationAttribute), false);
			if (attrs.Length > 0)
			{
				attrs[0].Register();
			}
		}

		/// <summary>
		/// 添加一个新assembly到List中.
		/// 通常禁止反复添加会导致多线程并发访问问题.
		/// Hashtable不是线程安全的，但是只有一个线程写，多个线程读时也可以正常工作！
		/// </summary>
		internal static void AddAssembly(string assemblyName, Assembly assembly)
		{
			// A duplicate name throws instead of replacing the cached assembly, and registration
			// runs before the assembly enters the cache.
			if (assemblyCache.ContainsKey(assemblyName))
			{
				throw new Exception(string.Format("程序集“{0}”已经注册过，不能重复注册", assemblyName));
			}

			RegisterAssembly(assembly);
			assemblyCache[assemblyName] = assembly;
		}

		/// <summary>
		/// Builds the query string that the handler reads back: v marks the response as never
		/// expiring and r names the assembly; the v value is derived from the assembly's modified
		/// time.
		/// </summary>
		internal static string GetAssemblyResourceTag(string assemblyName)
		{
			return "v=" + GetAssemblyVersionTag(assemblyName) + "&r=" + assemblyName;
		}

		internal static int GetAssemblyVersionTag(string assemblyName)
		{
			Assembly assembly = ResourceHandler.GetAssembly(assemblyName);
			DateTime modifiedTime = InternalUtils.GetAssemblyModifiedTime(assembly);

			return InternalUtils.GetVersionTag(modifiedTime);
		}

		/// <summary>
		/// <para>有些类库属于共享库，有时候并不被任何Page类所引用，但是脚本库要求使用它们。强制加载此处的类库。</para>
		/// </summary>
		internal static void PreloadAssembly(string assemblyName)
		{
			// Looks for name.dll in the directory of this assembly's CodeBase; only when that file
			// exists is it loaded through GetAssembly and its modified time read.
			string localDir = Path.GetDirectoryName(new Uri(typeof(ResourceHandler).Assembly.GetName().CodeBase).LocalPath);
			string libfile = Path.Combine(localDir, assemblyName + ".dll");
			if (File.Exists(libfile))
			{

				Assembly asm = ResourceHandler.GetAssembly(assemblyName);
				InternalUtils.GetAssemblyModifiedTime(asm);
			}
		}

		/// <summary>
		/// 通过“程序集名称”及“文件所在目录的相对路径”（写在HTML的<script></script>标签或者<link></link>标签
		/// 中的 src 或 href 属性中）来获取具体资源文件。
		/// 
		/// 说明：
		/// 1.些资源是可以重用的，可以被不同的主站重复当作引用库使用。
		/// 2.同一个应用程序（同一个进程中）中，此方法不需要考虑其它并发线程访问资源的问题。同一个应用程序中若有不同的主站，
		///   并且它们的配置使用了相同的引用库（相同的程序集名称），那么此方法在这两个不同的主站中都可能会被调用。此时可能会有两
		///   个并发的线程来访问资源。处于这种考虑，此方法使用lock锁来保证资源访问的同步性。
		/// </summary>
		/// <param name="assemblyName">程序集名称。</param>
		/// <returns>引用库对象。</returns>
		internal static Assembly GetAssembly(string assemblyName)
		{
			// 如果资源已经存在，不需要lock资源
			Assembly assembly = (Assembly)assemblyCache[assemblyName];
			// Double-checked: the unlocked read serves assemblies already cached, and the second
			// read under the lock keeps two threads from both loading and registering the same
			// name.
			if (assembly == null)
			{
				try
				{
					lock (assemblyCache)
					{
						assembly = (Assembly)assemblyCache[assemblyName];
						if (assembly == null)
						{
							if (AssemblyLoader == null)
							{
								assembly = Assembly.Load(assemblyName);
							}
							else
							{
								assembly = AssemblyLoader.Load(assemblyName);
							}
							RegisterAssembly(assembly);
							assemblyCache[assemblyName] = assembly;
						}
					}
				}
				catch (Exception e)
				{
					// Any load or registration failure becomes a 404 with the original exception
					// as its inner exception.
					Throw404(e);
				}
			}
			return assembly;
		}

		#region Throw

		internal static void Throw404()
		{
			throw Create404(null, null);
		}

		internal static void Throw404(string message, params object[] args)
		{
			throw Create404(string.Format(message, args), null);
		}

		private static void Throw404(Exception innerException)
		{
			throw Create404(null, innerException);
		}

		/// <summary>
		/// Sets the status on HttpContext.Current's response, so a current request is required; a
		/// null message gets a generic text.
		/// </summary>
		private static Exception Create404(string message, Exception innerException)
		{
			HttpContext.Current.Response.StatusCode = 404;
			return new HttpException(404, message == null ? "This is an invalid resource request." : message, innerException);
		}
		#endregion
	}



}
