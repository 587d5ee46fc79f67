/*
 * List view that must sit directly inside an ExpandableColumn. Rendering its tag only registers it
 * with that column, and RenderChild later binds and renders it for each row.
 */
using Galbenia.Web.Script.UI;

namespace Galbenia.Web.Script.Content
{
	[ChildType(typeof(ListTemplate), TypeName = "ListViewControl")]
	public class DetailListView : ListView
	{
		public override void DoTag(HtmlTextWriter writer)
		{
			if (parent == null || !(parent is ExpandableColumn))
			{
				throw new ScriptTagException("请把 <DetailListView> 标签放到 <ExpandableColumn> 标签内");
			}

			((ExpandableColumn)Parent).SetDetailView(this);
		}
	}
}
