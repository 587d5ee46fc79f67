/*
 * Turns a path such as "Asm/js/a.js" into a ResourceItem. The extension selects a ResourceType
 * from a static, case-insensitive table, which the static constructor fills with defaults. An
 * unknown or hidden type ends in a 404. When the type allows local files and a local copy exists,
 * that copy is read fresh on every call and never cached. Otherwise the embedded resource is
 * loaded once per path into this instance's cache, stamped with the assembly's modification time.
 */
namespace Galbenia.Web.Handlers
{
	using System;
	using System.Collections;
	using System.IO;
	using System.Reflection;
	using System.Web;
	using Galbenia.Web.Common;

	/// <summary>
	/// 资源的载入与缓存。路径形如 "程序集名/目录/文件.扩展名"；按扩展名确定内容类型。
	/// 配置了本地目录（galbenia.web/assemblies 的 resourcePath）且文件存在时读本地文件（不缓存），
	/// 否则读程序集中的嵌入资源（缓存）。
	/// </summary>
	internal sealed class ResourceManager
	{
		/// <summary>
		/// Shared by all instances. Keys are extensions with a leading dot, compared without regard
		/// to case, so ".JS" finds ".js".
		/// </summary>
		private static readonly Hashtable resourceTypes = Hashtable.Synchronized(new Hashtable(StringComparer.OrdinalIgnoreCase));
		/// <summary>
		/// Each instance has its own cache, keyed by the full request path without regard to case.
		/// Only items from embedded resources are stored here.
		/// </summary>
		private readonly Hashtable itemCache = Hashtable.Synchronized(new Hashtable(StringComparer.OrdinalIgnoreCase));

		static ResourceManager()
		{
			RegisterResourceType(".js", "application/x-javascript; charset=utf-8");
			RegisterResourceType(".css", "text/css; charset=utf-8");
			RegisterResourceType(".htm", "text/html; charset=utf-8");
			RegisterResourceType(".html", "text/html; charset=utf-8");
			RegisterResourceType(".xml", "text/xml; charset=utf-8");
			RegisterResourceType(".txt", "text/plain; charset=utf-8");
			// The public overload always turns compression on. These image and binary formats use
			// the private overload to turn it off.
			RegisterResourceType(".gif", "image/gif", false);
			RegisterResourceType(".jpg", "image/jpeg", false);
			RegisterResourceType(".jpeg", "image/jpeg", false);
			RegisterResourceType(".png", "image/png", false);
			RegisterResourceType(".ico", "image/x-icon", false);
			RegisterResourceType(".swf", "application/x-shockwave-flash", false);
			RegisterResourceType(".xap", "application/x-silverlight-app", false);
			RegisterResourceType(".cab", "application/octet-stream", false);
			RegisterResourceType(".exe", "application/octet-stream", false);
		}

		/// <summary>
		/// Registers (or replaces) the content type served for an extension such as ".json".
		/// </summary>
		internal static void RegisterResourceType(string extension, string contentType)
		{
			RegisterResourceType(extension, contentType, true);
		}

		private static void RegisterResourceType(string extension, string contentType, bool compressionEnabled)
		{
			if (string.IsNullOrEmpty(extension))
				throw new ArgumentNullException("extension");
			// For example, "json" becomes ".json", the same form Path.GetExtension returns.
			if (extension[0] != '.')
				extension = "." + extension;
			ResourceType type = new ResourceType(contentType);
			type.CompressionEnabled = compressionEnabled;
			// Assigning through the indexer replaces an existing entry, so the last registration
			// for an extension wins.
			resourceTypes[extension] = type;
		}

		internal static ResourceType GetResourceType(string path)
		{
			string extension = Path.GetExtension(path);
			ResourceType type = string.IsNullOrEmpty(extension) ? null : (ResourceType)resourceTypes[extension];
			// A registered type with Visible set to false is treated like an unknown extension.
			if (type == null || !type.Visible)
				ResourceHandler.Throw404("不支持的资源类型“{0}”", path);
			return type;
		}

		internal ResourceItem GetItem(HttpContext context, string path)
		{
			int p = path.IndexOf('/');
			// The first slash splits the path. p <= 0 rejects a missing or leading slash, and a
			// slash at the end rejects an empty file part. For example, "Asm/js/a.js" gives p=3,
			// assembly "Asm" and file "js/a.js".
			if (p <= 0 || p == path.Length - 1)
				ResourceHandler.Throw404("资源路径“{0}”无效", path);
			string assemblyName = path.Substring(0, p);
			string fullFilename = path.Substring(p + 1);
			// The type comes from the file part, so a bad extension is rejected before any file or
			// assembly is touched.
			ResourceType type = GetResourceType(fullFilename);

			if (type.CheckLocalFile)
			{
				string localFile = ResourceHandler.GetLocalFilePath(assemblyName, fullFilename);
				if (localFile != null)
				{
					MemoryStream fileContent = new MemoryStream(File.ReadAllBytes(localFile));
					// isInAssembly is false and the file's own write time is used. The item
					// bypasses the cache, so edits to the file show on the next request.
					return new ResourceItem(context, path, type, fileContent, false, File.GetLastWriteTime(localFile));
				}
			}

			// A double-checked lookup. The unlocked read serves the common hit. The second read
			// inside the lock stops two threads from loading the same resource twice.
			ResourceItem item = (ResourceItem)itemCache[path];
			if (item == null)
			{
				lock (itemCache)
				{
					item = (ResourceItem)itemCache[path];
					if (item == null)
					{
						Assembly assembly = ResourceHandler.GetAssembly(assemblyName);
						string resourcePath;
						MemoryStream content = new MemoryStream();
						using (Stream stream = ResourceHandler.LoadResourceStream(assembly, assemblyName, fullFilename, out resourcePath))
						{
							stream.CopyTo(content);
						}
						// Rewound so that Process and later readers start at the first byte.
						content.Position = 0;
						item = new ResourceItem(context, path, type, content, true, InternalUtils.GetAssemblyModifiedTime(assembly));
						// Cached only after the item is fully built. A load that throws leaves
						// nothing cached, and the next request tries again.
						itemCache[path] = item;
					}
				}
			}
			return item;
		}
	}
}
