/*
 * Grid that sits inside a row of another list view and takes one field of that row as its data
 * source. Inside an ExpandableColumn it only hands itself to that column, which renders it later.
 * Otherwise its ID is built from the parent container's ID, the view postfix and the row index,
 * e.g. orders_view_3. BeforeUpdate reverses that naming: it reads the row index from the client
 * ID, reruns the parent tag's script to recover the container, and reloads this grid's data from
 * that row.
 */
using System.Collections;
using Galbenia.Web.Script.Internal;

namespace Galbenia.Web.Script.Content
{
	[ChildType(TypeName = "GridViewControl")]
	public class DetailGridView : GridView, ICustomViewBeforeUpdate
	{
		private const string cViewPostfix = "_view_";
		private IRowContainer rowContainer;

		public override void DoTag(HtmlTextWriter writer)
		{
			if (Parent is ExpandableColumn)
			{
				((ExpandableColumn)Parent).SetDetailView(this);
			}
			else
			{
				if (string.IsNullOrEmpty(DataField))
				{
					throw new MissingAttributeException("DataField");
				}
				// The container is looked up once and reused for later rows.
				if (rowContainer == null)
				{
					rowContainer = ContentTag.GetRowContainer(this);
				}
				ID = ((Galbenia.Web.Script.UI.WebControl)rowContainer).ID + cViewPostfix + rowContainer.CurRowIndex;
				this.SetClientID(null);
				DataSource = ContentTag.GetRowDataValue(rowContainer.CurRowData, DataField);
				base.DoTag(writer);
			}
		}

		void ICustomViewBeforeUpdate.BeforeUpdate()
		{
			string id = ClientID;
			int pos = id.LastIndexOf('_');
			// If there is no underscore, or only one at the start, the id has no row suffix and
			// nothing is reloaded.
			if (pos <= 0) return;
			string v = id.Substring(pos + 1);
			int rowIndex = int.Parse(v);
			v = cViewPostfix + rowIndex;
			// Removing "_view_3" from "orders_view_3" leaves "orders", the id of the parent tag.
			string tagID = id.Substring(0, id.Length - v.Length);

			TagInfo tagInfo = ContentService.GetTagInfo(tagID);
			GetRowContainerInterceptor interceptor = new GetRowContainerInterceptor();
			// The output of this rerun is never read; only the tag that the interceptor captured
			// is used.
			tagInfo.TagScript.Run(context, new HtmlTextWriter(null, false), interceptor);
			rowContainer = interceptor.RowContainer;

			IList dataSource = rowContainer.DataSource as IList;
			// The row is taken by position from the container's list. A data source that is not an
			// IList yields null here.
			object rowData = dataSource[rowIndex];
			this.DataSource = ContentTag.GetRowDataValue(rowData, this.DataField);
		}

		private class GetRowContainerInterceptor : IScriptInterceptor
		{
			private ITag tag;

			/// <summary>
			/// Each call overwrites the stored tag, so the last tag seen is the one that is
			/// returned.
			/// </summary>
			void IScriptInterceptor.DoTag(HtmlTextWriter writer, ITag tag)
			{
				this.tag = tag;
			}

			internal IRowContainer RowContainer
			{
				get
				{
					if (!(this.tag is IRowContainer))
					{
						throw new System.InvalidOperationException(tag.GetType().Name + " 没有实现 IRowContainer 接口");
					}
					return (IRowContainer)this.tag;
				}
			}
		}
	}
}
