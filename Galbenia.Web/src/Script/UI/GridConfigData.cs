/*
 * Typed accessors over a grid's stored settings: page size, frozen column count, and the column
 * caption, visibility and width maps. Only ColumnsDisplayOrder can be set or removed, so display
 * order can be reset without touching the other settings.
 */
namespace Galbenia.Web.Script.UI
{
	public class GridConfigData : HashObject
	{
		internal int PageSize
		{
			get
			{
				return this.GetValue<int>("PageSize");
			}
		}

		internal int FrozenColumnCount
		{
			get
			{
				return this.GetValue<int>("FrozenColumnCount");
			}
		}

		internal IHashObject ColumnsCaption
		{
			get
			{
				return this.GetValue<IHashObject>("ColumnsCaption");
			}
		}

		internal IHashObject ColumnsVisible
		{
			get
			{
				return this.GetValue<IHashObject>("ColumnsVisible");
			}
		}

		internal IHashObject ColumnsWidth
		{
			get
			{
				return this.GetValue<IHashObject>("ColumnsWidth");
			}
		}

		internal System.Collections.IList ColumnsDisplayOrder
		{
			get
			{
				return this.GetValue<System.Collections.IList>("ColumnsDisplayOrder");
			}
			set
			{
				this["ColumnsDisplayOrder"] = value;
			}
		}

		internal void ClearColumnsDisplayOrder()
		{
			this.Remove("ColumnsDisplayOrder");
		}
	}
}
