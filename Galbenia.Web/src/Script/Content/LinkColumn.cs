/*
 * Column that renders each cell as an anchor built from row fields for the URL, text and hint,
 * plus a target and a link class. Target defaults to _blank. DataTextField reads and writes the
 * base DataField, so the two are one setting.
 */
using Galbenia.Web.Html;

namespace Galbenia.Web.Script.Content
{
	public class LinkColumn : CustomColumn
	{
		private string target = "_blank";
		private string dataUrlField;
		private string dataHintField;
		private string linkCssClass;

		protected override void DoRender(HtmlTextWriter writer)
		{
			// Only the URL field is required here; the text and hint fields may be left unset.
			if (string.IsNullOrEmpty(dataUrlField))
			{
				throw new MissingAttributeException("DataLinkField");
			}
			// The URL text passes through context.ConvertUrl; the text and hint are passed on as
			// read from the row.
			A link = new A(context.ConvertUrl(this.GetRowDataText(DataUrlField)),
				this.GetRowDataText(DataTextField), Target,
				this.GetRowDataText(DataHintField), linkCssClass);
			link.Render(writer);
		}

		public string DataTextField
		{
			get
			{
				return DataField;
			}
			set
			{
				DataField = value;
			}
		}

		public string DataUrlField
		{
			get
			{
				return dataUrlField;
			}
			set
			{
				dataUrlField = value;
			}
		}

		public string DataHintField
		{
			get
			{
				return dataHintField;
			}
			set
			{
				dataHintField = value;
			}
		}

		public string Target
		{
			get
			{
				return target;
			}
			set
			{
				target = value;
			}
		}

		public string LinkCssClass
		{
			get
			{
				return linkCssClass;
			}
			set
			{
				linkCssClass = value;
			}
		}
	}
}
