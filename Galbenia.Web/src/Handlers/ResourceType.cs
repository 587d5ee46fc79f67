/*
 * Describes one kind of resource: its content type plus flags for visibility, gzip compression and
 * local-file lookup, each true by default. Process is the hook subclasses override to transform
 * content; the base returns the stream unchanged.
 */
namespace Galbenia.Web.Handlers
{
	using System.IO;
	using System.Web;
	using Galbenia.Web.Common;
	using Galbenia.Web.Configuration;

	internal class ResourceType
	{
		private string contentType;
		private bool visible = true;
		private bool compressionEnabled = true;
		private bool checkLocalFile = true;

		internal ResourceType(string contentType)
		{
			this.contentType = contentType;
		}

		internal string ContentType
		{
			get { return this.contentType; }
		}

		internal bool Visible
		{
			get { return this.visible; }
		}

		public bool CompressionEnabled
		{
			get { return this.compressionEnabled; }
			set { this.compressionEnabled = value; }
		}

		public bool CheckLocalFile
		{
			get { return this.checkLocalFile; }
			set { this.checkLocalFile = value; }
		}

		internal virtual MemoryStream Process(HttpContext context, string url, MemoryStream content)
		{
			return content;
		}
	}
}
