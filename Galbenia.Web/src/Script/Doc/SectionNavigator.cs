namespace Galbenia.Web.Script.Doc
{
	using Galbenia.Web.Script.Internal;


	/// <summary>
	/// 用以输出前一节和后一节的标签。
	/// </summary>
	public abstract class SectionNavigator : LiteralTag
	{
		public enum Direction
		{
			Prior,
			Next
		}

		/// <summary>
		/// 目录页的路径。
		/// </summary>
		public string ContentPage
		{
			get { return this.contentPage; }
			set { this.contentPage = value; }
		}

		private string contentPage = "~/Content.gspx";


		protected abstract Direction GetDirection();

		protected override void Render(HtmlTextWriter writer)
		{
			// An empty ContentPage throws before any lookup.
			if (string.IsNullOrEmpty(this.contentPage))
			{
				throw new MissingAttributeException("ContentPage");
			}

			SectionCollection sections = (SectionCollection)this.context[SectionCollection.cContextSectionList];
			// the fisrt time to call this tag
			if (sections == null)
			{
				// create a new collection to full fill the section list
				sections = new SectionCollection();
				this.context[SectionCollection.cContextSectionList] = sections;
				// load the content file
				this.context.RunScript(this.contentPage);
			}

			// The current request's FilePath must match a section Href, ignoring case, or
			// rendering throws.
			string href = this.context.Request.FilePath;
			int index = sections.IndexOfHref(href);
			if (index < 0)
			{
				throw new ScriptException("目录中找不到链接：" + href);
			}

			if (this.GetDirection() == Direction.Prior)
			{
				// the first item
				if (index > 0)
				{
					writer.WriteText(sections.GetLink(index - 1, "上一节"));
				}
			}
			else
			{
				// the last item
				if (index != sections.Count - 1)
				{
					writer.WriteText(sections.GetLink(index + 1, "下一节"));
				}
			}
		}
	}
}
