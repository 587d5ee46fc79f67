/*
 * Script tags for a tabbed panel. Each PanelTab registers itself with its enclosing PanelTabs when
 * its DoTag runs, and its position in that list becomes its index. PanelTabCaption writes a row of
 * tab buttons whose ids end in _tabButton plus that index. Each PanelTab writes its body in a div
 * with the matching _tabBody id, hidden unless the owner reports that index as active.
 */
using System;

namespace Galbenia.Web.Script.Content
{
	class PanelTabCaption : PanelCaption
	{
		Panel panel;
		PanelTabCollection tabs;

		public override void DoTag(HtmlTextWriter writer)
		{}

		protected override void DoRender(HtmlTextWriter writer)
		{
			writer.WriteStyleAttribute("padding-top: 0px; padding-bottom:0px");
			writer.WriteVAlignAttribute(VAlign.Bottom);
			writer.WriteBeginTable();
				string panelId = this.Panel.ClientID;
				writer.WriteIdAttribute(panelId + "_tabs");
				writer.WriteTableAttribute();
				writer.WriteStyleAttribute("cursor:pointer");
				writer.WriteBeginTr();
					int index = 0;
					foreach(PanelTab tab in tabs)
					{
						string caption = tab.Caption;
						if(string.IsNullOrEmpty(caption))
						{
							// A tab without a caption aborts rendering of the whole caption row.
							throw new MissingAttributeException("Caption");
						}
						writer.WriteBeginTd();
						writer.WriteVAlignAttribute(VAlign.Bottom);
						writer.WriteBeginDiv();
							writer.WriteIdAttribute(panelId + "_tabButton" + index);
							PanelTabs owner = tab.Owner;
							writer.WriteClassAttribute(owner.GetIsActive(index) ? owner.ActiveTabCssClass : owner.TabCssClass);
							writer.WriteText(caption);
						writer.WriteEndTag();
						writer.WriteEndTag();
						index++;
					}
				writer.WriteEndTag();
			writer.WriteEndTag();
		}

		public Panel Panel
		{
			get{ return panel; }
			set{ panel = value; }
		}

		public PanelTabCollection Tabs
		{
			// Write-only. Both Panel and Tabs must be set before DoRender, which dereferences
			// them.
			set{ tabs = value; }
		}
	}

	[ChildType(new Type[] { }, TypeName="Control")]
	public class PanelTab : ContentTag
	{
		string caption;
		PanelTabs tabs;

		public override void DoTag(HtmlTextWriter writer)
		{
			// Must run before DoRender, because it sets tabs, which DoRender, Index and Owner all
			// depend on.
			if(parent == null || !(parent is PanelTabs))
			{
				throw new ScriptTagException("请把 <PanelTab> 标签放到 <PanelTabs> 标签内");
			}
			tabs = (PanelTabs)parent;
			tabs.AddTab(this);
		}

		protected override void DoRender(HtmlTextWriter writer)
		{
			writer.WriteBeginDiv();
				int index = this.Index;
				writer.WriteIdAttribute(tabs.Panel.ClientID + "_tabBody" + index);
				if(!tabs.GetIsActive(index))
				{
					writer.WriteVisibleAttribute(false);
				}
				InvokeBody(writer);
			writer.WriteEndTag();
		}

		public string Caption
		{
			get{ return caption; }
			set{ caption = value; }
		}

		internal int Index
		{
			// Recomputed from list position on each access, so the second tab added has index 1.
			get{ return tabs.IndexOf(this); }
		}

		internal PanelTabs Owner
		{
			get{ return tabs; }
		}
	}
}
