/*
 * Column that is invisible from construction and renders no cell; GridView writes its value as a
 * row attribute instead.
 */
namespace Galbenia.Web.Script.Content
{
	public class HiddenColumn : CustomColumn
	{
		public HiddenColumn()
		{
			this.Visible = false;
		}

		protected override void DoRender(HtmlTextWriter writer)
		{
		}
	}
}
