/*
 * Renders a code table whose CodeRow tags do not render where they stand. Each one registers with
 * the parent CodeTable during DoTag. After the body has run, the table renders the collected rows
 * with alternating background colours. A CodeHeader sets HasHeader while it renders, and this
 * swaps the starting colour.
 */
using System.Collections.Generic;

namespace Galbenia.Web.Script.Doc
{
	public class CodeTable : Table
	{
		private List<CodeRow> rows = new List<CodeRow>();
		private bool hasHeader;
		
		protected override void Render(HtmlTextWriter writer)
		{	
			base.Render (writer);

			writer.WriteTableAttribute(0, 1, 3);
			writer.WriteAttribute("bgcolor", "#b0c7ec");
		}

		protected override void AfterInvokeBody(HtmlTextWriter writer)
		{
			base.AfterInvokeBody (writer);

			// With a header, row 0 gets #ffffff and row 1 gets #f7fafd. Without one, row 0 gets
			// #f7fafd, so the first data row always differs from the row above it.
			string bgcolor1 = hasHeader ? "#ffffff": "#f7fafd";
			string bgcolor2 = hasHeader ? "#f7fafd": "#ffffff";
			
			for ( int i = 0; i < rows.Count; i++ )
			{
				CodeRow row = rows[i];
				row.BgColor = (i % 2 == 0) ? bgcolor1 : bgcolor2;
				rows[i].RenderTag(writer);
			}
		}
		
		internal bool HasHeader
		{
			get { return hasHeader; }
			set { hasHeader = value; }
		}
		
		internal void AddRow(CodeRow row)
		{
			rows.Add(row);
		}
	}

	public class CodeRowBase : Tr
	{
		internal CodeTable Table
		{
			get
			{
				// Precondition: any row tag must be a direct child of a CodeTable, or reading
				// Table throws ScriptTagException.
				if ( (parent == null) || !(parent is CodeTable) )
				{
					throw new ScriptTagException("<CodeRow> 标签只能在 <CodeTable> 标签中使用");
				}
				return (CodeTable)parent;
			}
		}
	}
	
	public class CodeHeader : CodeRowBase
	{
		protected override void Render(HtmlTextWriter writer)
		{
			base.Render(writer);

			writer.WriteAttribute("bgcolor", "#ebf0fa");
			// HasHeader has to be set before the table's AfterInvokeBody runs, or the colours are
			// not swapped.
			this.Table.HasHeader = true;
		}

		protected override void EndRender(HtmlTextWriter writer)
		{
			// The bold style is assigned before base.EndRender runs.
			this.Style = "font-weight:bold";

			base.EndRender(writer);
			
		}		
	}

	public class CodeRow : CodeRowBase
	{
		internal const string BgColor1 = "#f7fafd";
		internal const string BgColor2 = "#ffffff";
		private string bgColor = BgColor1;

		public override void DoTag(HtmlTextWriter writer)
		{
			this.Table.AddRow(this);
		}

		protected override void Render(HtmlTextWriter writer)
		{
			base.Render(writer);
			writer.WriteAttribute("bgcolor", bgColor);
		}
		
		public string BgColor
		{
			get { return bgColor; }
			set { bgColor = value; }
		}
	}

	public class CodeCell : Td
	{
	}
}
