/*
 * One loaded resource, ready to serve. The constructor runs the ResourceType's Process once on the
 * raw content and keeps only the result. ContentType and CompressionEnabled are read through to
 * the ResourceType on each access. A gzip copy is built on first request and reused after that.
 * The optional IResourceProcessor is only stored here, for callers to run on each request.
 */
namespace Galbenia.Web.Handlers
{
	using System;
	using System.IO;
	using System.IO.Compression;
	using System.Web;

	/// <summary>
	/// 一个已载入的资源：内容、内容类型、最后修改时间，以及按需生成的 gzip 内容。
	/// </summary>
	internal sealed class ResourceItem
	{
		private readonly string path;
		private readonly ResourceType resourceType;
		private readonly MemoryStream content;
		private readonly bool isInAssembly;
		private readonly DateTime lastModifiedTime;
		private readonly IResourceProcessor resourceProcessor;
		private MemoryStream gzipContent;

		/// <param name="content">the content; the type's Process runs on it once here</param>
		/// <param name="isInAssembly">embedded in an assembly (cached, answered with Last-Modified)
		/// rather than read from a local file</param>
		internal ResourceItem(HttpContext context, string path, ResourceType resourceType, MemoryStream content, bool isInAssembly, DateTime lastModifiedTime)
			: this(context, path, resourceType, content, isInAssembly, lastModifiedTime, null)
		{
		}

		internal ResourceItem(HttpContext context, string path, ResourceType resourceType, MemoryStream content, bool isInAssembly, DateTime lastModifiedTime, IResourceProcessor resourceProcessor)
		{
			// This is checked first, because Process is called on it next and several properties
			// forward to it.
			if (resourceType == null)
				throw new ArgumentNullException("resourceType");
			this.path = path;
			this.resourceType = resourceType;
			// Process may hand back a different stream. The returned stream is what both Content
			// and GzipContent use.
			this.content = resourceType.Process(context, path, content);
			this.isInAssembly = isInAssembly;
			this.lastModifiedTime = lastModifiedTime;
			this.resourceProcessor = resourceProcessor;
		}

		internal string Path
		{
			get { return path; }
		}

		internal string ContentType
		{
			get { return resourceType.ContentType; }
		}

		internal bool CompressionEnabled
		{
			get { return resourceType.CompressionEnabled; }
		}

		internal bool IsInAssembly
		{
			get { return isInAssembly; }
		}

		internal DateTime LastModifiedTime
		{
			get { return lastModifiedTime; }
		}

		internal IResourceProcessor ResourceProcessor
		{
			get { return resourceProcessor; }
		}

		internal MemoryStream Content
		{
			get { return content; }
		}

		/// <summary>
		/// The gzip of Content, made on first use and kept.
		/// </summary>
		internal MemoryStream GzipContent
		{
			get
			{
				if (gzipContent == null)
				{
					MemoryStream result = new MemoryStream();
					// With leaveOpen set to true, result survives disposal of the GZipStream.
					// Disposing is what writes the final gzip block, so Position is reset only
					// after the using block ends.
					using (GZipStream gz = new GZipStream(result, CompressionMode.Compress, true))
					{
						// MemoryStream.WriteTo copies the whole buffer whatever content's Position
						// is, so earlier reads of Content do not shorten the gzip copy.
						content.WriteTo(gz);
					}
					result.Position = 0;
					gzipContent = result;
				}
				return gzipContent;
			}
		}
	}
}
