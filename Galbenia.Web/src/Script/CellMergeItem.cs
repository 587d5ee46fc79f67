/*
 * Describes merges of a column range within one row: Add validates its arguments and appends a
 * CellMergeItem, which the caller may then style, and Data copies every item, in list order, into
 * a _ScriptCellMergeItem made of public fields. Each copy turns the HAlign into a string through
 * HtmlTextWriter.HAlignToString.
 */
using System;
using System.Collections.Generic;

namespace Galbenia.Web.Script
{
	public class CellMergeItemCollection : List<CellMergeItem>
	{
		/// <summary>
		/// An empty string fails the same way as null, with ArgumentNullException. Duplicate or
		/// overlapping merges are not checked. The new item is returned so the caller can still set
		/// TextAlign and TextBgColor on it.
		/// </summary>
		public CellMergeItem Add(int rowIndex, string fromColumn, string toColumn, string displayColumn)
		{
			if ( rowIndex < 0 )
			{
				throw new ArgumentOutOfRangeException("rowIndex");
			}

			if ( string.IsNullOrEmpty(fromColumn) )
			{
				throw new ArgumentNullException("fromColumn"); 
			}

			if ( string.IsNullOrEmpty(toColumn) )
			{
				throw new ArgumentNullException("toColumn"); 
			}
			
			if ( string.IsNullOrEmpty(displayColumn) )
			{
				throw new ArgumentNullException("displayColumn"); 
			}
			
			CellMergeItem item = new CellMergeItem(rowIndex, fromColumn, toColumn, displayColumn);

			// With one argument this resolves to List<CellMergeItem>.Add, not back to this
			// overload.
			this.Add(item);
			
			return item;
		}          
		
		internal object Data
		{
			get
			{
				// A fresh array is built on every read, so an empty collection gives an empty
				// array.
				object[] data = new object[Count];
				for ( int i = 0; i < Count; i++ )
				{
					data[i] = new _ScriptCellMergeItem(this[i]);
				}
				
				return data;
			}
		}
		
		/// <summary>
		/// Field values are copied when Data is read, so later changes to a CellMergeItem do not
		/// reach a copy that was already made.
		/// </summary>
		public sealed class _ScriptCellMergeItem
		{
			public int rowIndex;
			public string fromColumn;
			public string toColumn;
			public string displayColumn;

			public string textAlign;
			public string textBgColor;
			
			internal _ScriptCellMergeItem(CellMergeItem item)
			{
				this.rowIndex = item.RowIndex;
				
				this.fromColumn = item.FromColumn;
				this.toColumn = item.ToColumn;
				this.displayColumn = item.DisplayColumn;
				
				this.textAlign = HtmlTextWriter.HAlignToString(item.TextAlign);
				this.textBgColor = item.TextBgColor;
			}
		}
	}
	
	public sealed class CellMergeItem
	{
		private int rowIndex;
		private string fromColumn;
		private string toColumn;
		private string displayColumn;
		/// <summary>
		/// Alignment starts as Left and the background colour stays null until it is set.
		/// </summary>
		private HAlign textAlign = HAlign.Left;
		private string textBgColor;
		
		/// <summary>
		/// The constructor is internal, so outside this assembly items come only from
		/// CellMergeItemCollection.Add.
		/// </summary>
		internal CellMergeItem(int rowIndex, string fromColumn, string toColumn, string displayColumn)
		{
			this.rowIndex = rowIndex;
			
			this.fromColumn = fromColumn;
			this.toColumn = toColumn;
			this.displayColumn = displayColumn;
		}

		/// <summary>
		/// The setters do not repeat Add's checks.
		/// </summary>
		public int RowIndex
		{
			get { return rowIndex; }
			set { rowIndex = value; }
		}

		public string FromColumn
		{
			get { return fromColumn; }
			set { fromColumn = value; }
		}

		public string ToColumn
		{
			get { return toColumn; }
			set { toColumn = value; }
		}

		public string DisplayColumn
		{
			get { return displayColumn; }
			set { displayColumn = value; }
		}
		
		public HAlign TextAlign
		{
			get { return textAlign; }
			set { textAlign = value; }
		}
		
		public string TextBgColor
		{
			get { return textBgColor; }
			set { textBgColor = value; }
		}
	}
}
