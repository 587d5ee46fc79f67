/*
 * One page of a PageControl. DoTag registers the page with its parent, which must be a
 * PageControl; the parent later renders the page in the tab body and uses its Caption and Visible
 * for the header button.
 */
namespace Galbenia.Web.Script.UI
{
	using System;
	using Galbenia.Web.Script;

	[ChildType(new Type[] { }, TypeName = "Control")]
	public class TabPage : WebControl
	{
		private bool visible = true;


		public TabPage()
		{
		}


		private PageControl PageControl
		{
			get
			{
				if (this.parent == null || !(this.parent is PageControl))
				{
					throw new ScriptTagException("<TabPage> 标签只能在 <PageControl> 标签中使用");
				}
				return (PageControl)this.parent;
			}
		}

		public override void DoTag(HtmlTextWriter writer)
		{
			this.PageControl.AddTab(this);
		}

		protected override void BeginRender(HtmlTextWriter writer)
		{
			base.BeginRender(writer);
			writer.WriteBeginDiv();
		}

		protected override void EndRender(HtmlTextWriter writer)
		{
			// The text color is saved for the textColor script property and removed from the style
			// before the base render, so it is not written as an inline Color style.
			this.textColor = this.TextColor;
			this.Style.Remove("Color");
			base.EndRender(writer);

			// A Content control, when set, renders ahead of the tag's own body.
			if (this.content != null)
			{
				this.content.RenderTag(writer);
			}
			this.InvokeBody(writer);

			writer.WriteEndTag();
		}

		protected override string GetCssClass()
		{
			return cTabPage;
		}

		protected override string GetScriptTypeName()
		{
			return cTabPage;
		}

		protected override void InitScript()
		{
			this.AddScriptProperty("langId", this.LangID);
			this.AddScriptProperty("tag", this.Tag);
			// pageControlId links the client-side page to its parent; reading PageControl throws
			// when the parent is missing.
			this.AddScriptProperty("pageControlId", this.PageControl.ID);
			this.AddScriptProperty("activeControl", activeControl);
			this.AddScriptProperty("textColor", this.textColor);
		}

		public WebControl Content
		{
			get { return content; }
			set { content = value; }
		}

		public override bool Visible
		{
			get { return visible; }
			set { visible = value; }
		}

		public string ActiveControl
		{
			get { return this.activeControl; }
			set { this.activeControl = value; }
		}

		public string Caption
		{
			get { return this.caption; }
			set { this.caption = value; }
		}

		// Text is another name for Caption.
		public string Text
		{
			get { return this.Caption; }
			set { this.Caption = value; }
		}

		private const string cTabPage = "TabPage";
		private string caption;
		private string textColor;
		private string activeControl;
		private WebControl content;
	}
}
