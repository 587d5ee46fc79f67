/*
 * Holds a section's title text and link address as a read-only pair. The constructor stores both
 * unchecked.
 */
namespace Galbenia.Web.Script.Doc
{
	/// <summary>
	/// 文档中的一节：标题文字与链接地址。
	/// </summary>
	internal sealed class SectionItem
	{
		private readonly string text;
		private readonly string href;

		public SectionItem(string text, string href)
		{
			this.text = text;
			this.href = href;
		}

		public string Text
		{
			get { return text; }
		}

		public string Href
		{
			get { return href; }
		}
	}
}
