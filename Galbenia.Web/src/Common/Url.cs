/*
 * Represents a location as either a file path or an embedded-resource path under the "cp" scheme.
 * Every input goes through InitFile or InitResource, which set the scheme, the separator used
 * inside localPath and the text ToString prints after the scheme prefix. Combine and GetBaseUrl
 * derive new paths from localPath with that separator and rebuild through the scheme-plus-path
 * constructor, so results keep the current scheme.
 */
using System;
using System.Web;
using Galbenia.Common;

namespace Galbenia.Web.Common
{
	/// <summary>
	/// 表示URL的类(目前是先使用URL字符串，下面再改成URI类，以便遵循URI标准)
	/// </summary>
	public sealed class Url
	{
		/// <summary>
		/// URL使用File协议的键，值为 "file"
		/// </summary>
		public const string UrlSchemeFile = "file";

		/// <summary>
		/// URL使用Resource协议的键，值为 "cp"
		/// </summary>
		public const string UrlSchemeResource = "cp";

		/// <summary>
		/// Url协议的分隔符
		/// </summary>
		private const char ResourceSeparatorChar = '/';

		private UrlScheme scheme;
		private string schemeName;
		private string localPath;
		private char pathSeparatorChar;
		private string url;

		/// <summary>
		/// 构造函数
		/// </summary>
		/// <param name="url">URL地址字符串</param>
		public Url(string url)
		{
			string resourcePrefix = GetSchemePrefix(UrlSchemeResource);
			if (url.StartsWith(resourcePrefix))
			{
				InitResource(url.Substring(resourcePrefix.Length));
			}
			else if (url.IndexOf('/') >= 0)
			{
				InitResource(url);
			}
			else
			{
				InitFile(url);
			}
		}

		/// <summary>
		/// 构造函数
		/// </summary>
		/// <param name="scheme">URL使用的协议类型</param>
		/// <param name="path">资源或文件的路径</param>
		public Url(UrlScheme scheme, string path)
		{
			switch (scheme)
			{
				case UrlScheme.File:
					InitFile(path);
					break;
				case UrlScheme.Resource:
					InitResource(path);
					break;
			}
		}

		/// <summary>
		/// 获取该Url的协议类型
		/// </summary>
		public UrlScheme Scheme
		{
			get { return scheme; }
		}

		/// <summary>
		/// 获取Url的本地路径(如果是资源Url，则返回的是资源路径)
		/// </summary>
		public string LocalPath
		{
			get { return localPath; }
		}

		/// <summary>
		/// 以URL字符串的形式返回此URI的实例。
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			return GetSchemePrefix(schemeName) + url;
		}

		/// <summary>
		/// 将相对路径和当前的Url组合起来
		/// </summary>
		/// <param name="relativePath">相对路径，它可以是URL这样的绝对路径，也可以是类似"abc/def"这样的相对路径</param>
		public Url Combine(string relativePath)
		{
			string fullPath;
			// Relative input is resolved against localPath itself, so only a base ending in a
			// separator acts as a directory.
			if (!relativePath.StartsWith("~/"))
			{
				string thisPath = localPath.Replace(pathSeparatorChar, System.IO.Path.DirectorySeparatorChar);
				fullPath = System.IO.Path.Combine(thisPath, relativePath);
				fullPath = System.IO.Path.GetFullPath(fullPath);

				if (scheme != UrlScheme.File)
				{
					// GetFullPath resolves resource paths against the current directory, and this
					// trims that directory plus one separator: "a/b/" with "../d.htm" gives
					// currentDir/a/d.htm, which trims to "a/d.htm".
					string rootPath = System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath("1.2"));
					fullPath = fullPath.Remove(0, rootPath.Length + 1);
				}

				fullPath = fullPath.Replace(System.IO.Path.DirectorySeparatorChar, pathSeparatorChar);
			}
			else
			{
				relativePath = relativePath.Substring(2);

				if (scheme != UrlScheme.File)
				{
					// "~/" keeps the resource path through its first '/', so "asm/x/y.htm" with
					// "~/z.htm" gives "asm/z.htm".
					int pos = localPath.IndexOf(pathSeparatorChar);
					fullPath = localPath.Substring(0, pos + 1) + relativePath;
				}
				else
				{
					fullPath = System.IO.Path.Combine(SystemInfo.AppBasePath, relativePath);
					fullPath = System.IO.Path.GetFullPath(fullPath);
				}
			}

			return new Url(scheme, fullPath);
		}

		/// <summary>
		/// 取得基路径的Url
		/// </summary>
		public Url GetBaseUrl()
		{
			// Keeps up to and including the last separator; with none the path becomes empty,
			// which a file Url resolves to the base directory.
			int pos = localPath.LastIndexOf(pathSeparatorChar);
			string baseLocalPath = localPath.Substring(0, pos + 1);
			return new Url(scheme, baseLocalPath);
		}

		/// <summary>
		/// 获取“协议://”的前置字符
		/// </summary>
		/// <param name="schemeName">URL协议的名称</param>
		/// <returns>返回“http://”、“cp://”这样的前置字符串</returns>
		private static string GetSchemePrefix(string schemeName)
		{
			return schemeName + "://";
		}

		/// <summary>
		/// 以指定的路径初始化File的Url
		/// </summary>
		/// <param name="path">路径</param>
		private void InitFile(string path)
		{
			this.scheme = UrlScheme.File;
			this.schemeName = UrlSchemeFile;
			// Relative file paths are anchored at the AppDomain base directory, and url uses '/'
			// in place of the platform separator.
			this.localPath = System.IO.Path.IsPathRooted(path) ? path : System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path);
			this.pathSeparatorChar = System.IO.Path.DirectorySeparatorChar;
			this.url = localPath.Replace(System.IO.Path.DirectorySeparatorChar, '/');
		}

		/// <summary>
		/// 以指定的路径初始化Resource的Url
		/// </summary>
		/// <param name="path">路径</param>
		private void InitResource(string path)
		{
			this.scheme = UrlScheme.Resource;
			this.schemeName = UrlSchemeResource;
			this.localPath = path;
			this.pathSeparatorChar = ResourceSeparatorChar;
			this.url = localPath;
		}
	}
}
