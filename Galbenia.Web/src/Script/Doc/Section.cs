/*
 * Renders one table-of-contents entry as a div of class Section that holds a link, with the URL
 * resolved through the script context.
 */
namespace Galbenia.Web.Script.Doc
{
	using Galbenia.Web.Script.Internal;

	public class Section : LiteralTag
	{
		private bool enabled = true;
		private string href;

		protected override void Render(HtmlTextWriter writer)
		{
			writer.WriteBeginDiv();
			writer.WriteClassAttribute("Section");

			writer.WriteBeginInlineTag("a");

			string resolvedUrl = this.context.ConvertUrl(this.href);
			if (this.enabled)
			{
				writer.WriteHrefAttribute(resolvedUrl);
			}
			// The body is read as text rather than rendered, so the same text serves as both the
			// link text and the list entry.
			string body = GetBodyText(writer.Indenting);
			writer.WriteText(body);

			writer.WriteEndInlineTag(false);

			writer.WriteEndInlineTag();

			// The list exists only while a navigator runs the contents page, so ordinary rendering
			// records nothing; disabled sections get no href and are not recorded.
			SectionCollection sectionList = (SectionCollection)this.context[SectionCollection.cContextSectionList];
			if (this.enabled && sectionList != null)
			{
				sectionList.Add(new SectionItem(body, resolvedUrl));
			}
		}

		/// <summary>
		/// 不能包含相对路径；但是包含以波浪符号开头的路径。
		/// </summary>
		public string Href
		{
			get { return this.href; }
			set { this.href = value; }
		}

		public bool Enabled
		{
			get { return this.enabled; }
			set { this.enabled = value; }
		}
	}
}
