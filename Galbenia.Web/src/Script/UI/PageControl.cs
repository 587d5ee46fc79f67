/*
 * Tabbed container tag. Child TabPage and TabContainer tags attach themselves to their parent when
 * their own tags run, so EndRender first invokes the body to collect them. It then writes a header
 * row of captions and a body div holding every page. Pages other than the selected one are still
 * rendered but moved far off-screen, so their markup stays in the page. RegisterInitScript adds
 * the init scripts of the control, each page and the container, in that order.
 */
namespace Galbenia.Web.Script.UI
{
	using System;
	using Galbenia.Web.Script;
	using System.Collections.Generic;

	[ChildType(new Type[] { typeof(TabPage), typeof(TabContainer) }, TypeName = "TabPage")]
	public class PageControl : WebControlEx
	{
		private bool showTabHeader = true;
		// Index into tabs of the page left in place; it defaults to 0.
		private int selectedTabIndex;
		// Height of the tab body in pixels; 0 or less writes no height style.
		private int height;
		private string onSelected;
		private TabContainer tabContainer = null;
		private List<TabPage> tabs = new List<TabPage>();
		// A hidden header keeps its space through visibility:hidden, while the body class switches
		// to TabBodyNoHeader.
		private bool tabHeaderHidden;

		protected override string GetScriptTypeName()
		{
			return "PageControl";
		}

		protected override string GetCssClass()
		{
			return "PageControl";
		}

		protected override void BeginRender(HtmlTextWriter writer)
		{
			base.BeginRender(writer);
			writer.WriteBeginDiv();
		}

		protected override void EndRender(HtmlTextWriter writer)
		{
			base.EndRender(writer);

			// The body must run before the count check, because TabPage.DoTag is what fills tabs;
			// a control with no pages throws.
			this.InvokeBody(writer);

			if (this.TabCount == 0)
			{
				throw new ScriptTagException("<PageControl>标签中至少必须有一个<TabPage>标签");
			}

			if (showTabHeader)
			{
				this.RenderHeader(writer);
			}

			writer.WriteBeginDiv();
			writer.WriteClassAttribute(showTabHeader && !this.tabHeaderHidden ? "TabBody" : "TabBodyNoHeader"); // TabBody:带有Header的标签; TabBodyNoHeader:不带Header的标签
			if (this.GetScriptTypeName() == "DockPageControl")
			{
				writer.WriteStyleAttribute("width:0px;height:0px;");
			}

			if (this.height > 0)
			{
				CssStyleCollection css = new CssStyleCollection();
				css.Height = this.height;
				css.Overflow = "auto";
				writer.WriteStyleAttribute(css.Value);
			}

			for (int i = 0; i < this.tabs.Count; i++)
			{
				TabPage tabPage = this.tabs[i];
				// Only the plain PageControl type leaves a page in place, e.g. with three tabs and
				// SelectedTabIndex 1, pages 0 and 2 get absolute position at -10000,-10000; an
				// index outside the range moves every page.
				bool isSelectedTabPage = i == this.selectedTabIndex && this.GetScriptTypeName() == "PageControl";
				if (!isSelectedTabPage)
				{
					tabPage.Style.Position = "absolute";
					tabPage.Style.Left = -10000;
					tabPage.Style.Top = -10000;
				}
				// Pages render here without script; their init scripts come from
				// RegisterInitScript.
				tabPage.RenderTagWithoutScript(writer);
			}

			writer.WriteEndTag();

			writer.WriteEndTag();
		}

		public override void RegisterInitScript(HtmlTextWriter writer)
		{
			base.RegisterInitScript(writer);
			foreach (TabPage tabPage in this.tabs)
			{
				tabPage.RegisterInitScript(writer);
			}

			if (this.tabContainer != null)
			{
				this.tabContainer.RegisterInitScript(writer);
			}
		}

		// The header is a one-row table: the left cell holds a nested table with one caption cell
		// per page, and the right cell takes the remaining width and holds the tab container when
		// one was set.
		private void RenderHeader(HtmlTextWriter writer)
		{
			string styleText = this.tabHeaderHidden ? "visibility:hidden;" : "overflow:hidden;";
			writer.WriteBeginDiv();
			writer.WriteClassAttribute("TabHeader"); // 标签页头部的类(包括活动按钮的标题和右边的工具栏图标)
			writer.WriteStyleAttribute(styleText);

			writer.WriteBeginTable();
			writer.WriteWidthAttribute("100%");
			writer.WriteTableAttribute();

			writer.WriteBeginTr();

			// 最左边的cell放为选项按钮(用以切换显示body部分中的不同TabPage子页)
			writer.WriteBeginTd();

			writer.WriteAttribute("vAlign", "bottom");
			// 按钮组水平排列的table
			writer.WriteBeginDiv();
			writer.WriteBeginTable();
			writer.WriteClassAttribute("TabTopCaptions"); // 标签页按钮组
			writer.WriteTableAttribute();
			writer.WriteBeginTr();

			foreach (TabPage tabPage in this.tabs)
			{
				writer.WriteBeginTd();

				// The id pairs each caption button with its page's ClientID.
				writer.WriteIdAttribute(tabPage.ClientID + "_button"); // 按钮是由它的onclick事件引用的
				writer.WriteVisibleAttribute(tabPage.Visible);

				writer.WriteClassAttribute("TabTopCaption"); // 标签页单按钮
				writer.WriteAttribute("valign", "bottom");
				writer.WriteTabIndexAttribute(0);


				writer.WriteText(tabPage.Caption);

				writer.WriteEndInlineTag(); // td
			}

			writer.WriteEndTag(); // tr
			writer.WriteEndTag(); // table
			writer.WriteEndTag(); // div

			writer.WriteEndInlineTag(); // td



			writer.WriteBeginTd();
			writer.WriteWidthAttribute("100%");
			writer.WriteVAlignAttribute("bottom");

			writer.WriteBeginDiv();
			writer.WriteClassAttribute("TabTopRightSpace"); // header中最右侧的预留空间
			if (this.tabContainer != null)
			{
				// The right-hand div gets the container's height.
				writer.WriteStyleAttribute("height:" + this.tabContainer.Height + "px");
				this.tabContainer.RenderTagWithoutScript(writer);
			}

			writer.WriteEndTag(); // div

			writer.WriteEndTag(); // td

			writer.WriteEndTag(); // tr
			writer.WriteEndTag(); // table

			writer.WriteEndTag(); // div
		}

		protected override void InitScript()
		{
			base.InitScript();

			this.AddScriptProperty("showTabHeader", this.showTabHeader, true);
			this.AddScriptProperty("tabHeaderHidden", this.tabHeaderHidden, false);
			this.AddScriptProperty("selectedTabIndex", this.selectedTabIndex, -1);
			this.AddScriptEvent("selected", this.onSelected);
		}

		public bool ShowTabHeader
		{
			get { return this.showTabHeader; }
			set { this.showTabHeader = value; }
		}

		public bool TabHeaderHidden
		{
			get { return this.tabHeaderHidden; }
			set { this.tabHeaderHidden = value; }
		}

		public int SelectedTabIndex
		{
			get { return this.selectedTabIndex; }
			set { this.selectedTabIndex = value; }
		}

		// Width maps directly onto Style.Width and hides the inherited member.
		public new int Width { get { return this.Style.Width; } set { this.Style.Width = value; } }
		public int Height { get { return this.height; } set { this.height = value; } }

		public string OnSelected { get { return this.onSelected; } set { this.onSelected = value; } }

		public int TabCount
		{
			get { return this.tabs.Count; }
		}

		public List<TabPage> Tabs
		{
			get { return this.tabs; }
		}

		// Sets the page's parent before adding it; pages keep the order in which they are added.
		public void AddTab(TabPage tab)
		{
			tab.Parent = this;
			this.tabs.Add(tab);
		}

		public void SetTabContainer(TabContainer value)
		{
			this.tabContainer = value;
		}
	}

}
