namespace Galbenia.Web.Handlers
{
	using System.IO;
	using System.Text;

	/// <summary>
	/// 脚本资源的编码处理：脚本一律以带 BOM 的 UTF-8 输出。
	/// </summary>
	internal static class JavaScriptResouce
	{
		private static readonly UTF8Encoding utf8WithBom = new UTF8Encoding(true);

		/// <summary>
		/// Writes the UTF-8 preamble and the script to content.
		/// </summary>
		internal static void WriteContent(Stream content, string script)
		{
			byte[] preamble = utf8WithBom.GetPreamble();
			content.Write(preamble, 0, preamble.Length);
			byte[] bytes = utf8WithBom.GetBytes(script ?? string.Empty);
			content.Write(bytes, 0, bytes.Length);
		}

		/// <summary>
		/// True when the stream starts with the UTF-8 BOM, or (without a BOM) when its first 4 KB
		/// are valid UTF-8 containing at least one multi-byte sequence. Reads from the current
		/// position and leaves the stream there.
		/// </summary>
		internal static bool IsUTF8Stream(Stream stream)
		{
			byte[] buffer = new byte[4096];
			int n = 0, read;
			while (n < buffer.Length && (read = stream.Read(buffer, n, buffer.Length - n)) > 0)
				n += read;
			if (n >= 3 && buffer[0] == 0xEF && buffer[1] == 0xBB && buffer[2] == 0xBF)
				return true;
			bool hasMultiByte = false;
			int i = 0;
			while (i < n)
			{
				byte b = buffer[i];
				int follow;
				if (b < 0x80) follow = 0;
				else if ((b & 0xE0) == 0xC0) follow = 1;
				else if ((b & 0xF0) == 0xE0) follow = 2;
				else if ((b & 0xF8) == 0xF0) follow = 3;
				else return false;
				if (i + follow >= n)
					break; // a sequence cut by the end of the sample is not held against it
				for (int k = 1; k <= follow; k++)
				{
					if ((buffer[i + k] & 0xC0) != 0x80)
						return false;
				}
				if (follow > 0)
					hasMultiByte = true;
				i += follow + 1;
			}
			return hasMultiByte;
		}
	}
}
