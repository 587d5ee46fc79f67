/*
 * Toolbar area shown on the right of a PageControl header. DoTag only hands the container to its
 * parent PageControl; PageControl.RenderHeader writes the markup later, and the container's Height
 * sets the height of that header cell. It must sit directly inside a PageControl, or the
 * PageControl property throws ScriptTagException.
 */
namespace Galbenia.Web.Script.UI
{
	using System;
	using Galbenia.Web.Script;

	[ChildType(new Type[] { }, TypeName = "Control")]
	public class TabContainer : WebControl
	{
		private const string cTabContainer = "TabContainer";
		private bool visible = true;

		// Defaults are right-aligned text, a height of 25 pixels and hidden overflow.
		public TabContainer()
		{
			this.Style.TextAlign = HAlign.Right;
			this.Style.Height = 25;
			this.Style.Overflow = "hidden";
		}

		private PageControl PageControl
		{
			get
			{
				if (this.parent == null || !(this.parent is PageControl))
				{
					throw new ScriptTagException("<TabContainer> 标签只能在 <PageControl> 标签中使用");
				}
				return (PageControl)this.parent;
			}
		}


		protected override string GetCssClass()
		{
			return cTabContainer;
		}

		protected override string GetScriptTypeName()
		{
			return cTabContainer;
		}

		protected override void InitScript()
		{
			this.AddScriptProperty("pageControlId", this.PageControl.ID);
		}

		public override void DoTag(HtmlTextWriter writer)
		{
			this.PageControl.SetTabContainer(this);
		}

		protected override void BeginRender(HtmlTextWriter writer)
		{
			base.BeginRender(writer);
			writer.WriteBeginDiv();
		}

		protected override void EndRender(HtmlTextWriter writer)
		{
			base.EndRender(writer);
			// Body content renders inside the div opened in BeginRender.
			this.InvokeBody(writer);
			writer.WriteEndTag();
		}

		public new int Width
		{
			get { return this.Style.Width; }
			set { this.Style.Width = value; }
		}

		public new int Height
		{
			get { return this.Style.Height; }
			set { this.Style.Height = value; }
		}


		public override bool Visible
		{
			get { return this.visible; }
			set { this.visible = value; }
		}
	}
}
