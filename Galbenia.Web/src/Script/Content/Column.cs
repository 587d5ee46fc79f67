/*
 * Column that renders its nested tags as the cell content and takes part in float hints. Its hint
 * owner id joins the grid's client id, the current row index and the column's visible index, e.g.
 * grid1_row3_2.
 */
using Galbenia.Web.Script.UI;

namespace Galbenia.Web.Script.Content
{
	[ChildType(typeof(SpacerBase), typeof(Br), typeof(CustomText),
		typeof(Block), typeof(DataLink), typeof(DataImage), typeof(DataFloatHint), 
		typeof(DataBookmark), typeof(LinkCommand), TypeName = "ColumnControl")]
	public class Column : CustomColumn, IFloatHintControl
	{
		protected override void DoRender(HtmlTextWriter writer)
		{
			InvokeBody(writer);
		}

		string IFloatHintControl.GetHintOwnerID()
		{
			return this.gridView.ClientID + "_row" + this.gridView.CurRowIndex + "_" + this.VisibleIndex;
		}

		void IFloatHintControl.SetHintID(string value)
		{
			// The given id is not stored; the call only registers this column's visible index with
			// the grid.
			this.gridView.AddFloatHintColumn(this);
		}
	}
}
