/*
 * Container for child controls, drawn as a right-aligned div with hidden overflow and the class
 * LayoutGroupContainer. On DoTag it passes itself to the parent LayoutGroup through
 * SetPanelContainer and does not render where it stands.
 */
namespace Galbenia.Web.Script.UI
{
	[ChildType(typeof(IWebControl), TypeName="Control")]
	public class PanelContainer : WebControl
	{
		public PanelContainer()
		{
			Style.TextAlign = HAlign.Right;
			Style.Overflow = "hidden";
		}

		private LayoutGroup Panel
		{
			get
			{
				// Precondition: the parent must be a LayoutGroup, or reading Panel throws
				// ScriptTagException.
				if ( (parent == null) || !(parent is LayoutGroup) )
				{
					throw new ScriptTagException("<PanelContainer> 标签只能在 <VPanel或HPanel> 标签中使用");
				}
				return (LayoutGroup)parent;
			}
		}

		override public void DoTag(HtmlTextWriter writer)
		{
			Panel.SetPanelContainer(this);
		}

		override protected void BeginRender(HtmlTextWriter writer)
		{
			base.BeginRender(writer);
			
			writer.WriteBeginDiv();
			writer.WriteClassAttribute("LayoutGroupContainer");
		}

		override protected void EndRender(HtmlTextWriter writer)
		{
			base.EndRender(writer);
			
			InvokeBody(writer);
			writer.WriteEndTag(); // div
		}		
	}
}
