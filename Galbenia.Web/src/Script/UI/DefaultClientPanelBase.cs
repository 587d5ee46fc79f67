/*
 * Provides client panel controls. ClientPanelBase sets its ID to "__mainPanel", opens a div in
 * BeginRender and passes showPage to the client script, but never closes the div. SDIPanel closes
 * it straight away. MDIPanel first writes a tab bar and a child area inside it, and passes tab
 * options, page groups and client event handler names to the script.
 */
using System.Web.UI;

namespace Galbenia.Web.Script.UI
{
	public class ClientPanelBase : WebControlEx
	{
		string showPage;
		#region 构造函数
		/// <summary>
		/// Every instance gets the ID "__mainPanel" unless it is reassigned afterwards.
		/// </summary>
		public ClientPanelBase()
		{
			//设置客户端有自己的ID
			ID = "__mainPanel";
		}
		#endregion


		#region 绘制相关
		protected override void BeginRender(HtmlTextWriter writer)
		{
			base.BeginRender(writer);

			// This div is left open; each subclass's EndRender must write the matching end tag.
			writer.WriteBeginDiv();
		}
		#endregion

		#region 初始化

		protected override void InitScript()
		{
			base.InitScript();

			AddScriptProperty("showPage", showPage);
		}
		#endregion
		#region 公开的属性
		public string ShowPage
		{
			get
			{
				return showPage;
			}
			set
			{
				showPage = value;
			}
		}
		#endregion
	}
}

namespace Galbenia.Web.Script.UI
{
	public class SDIPanel : ClientPanelBase
	{
		/// <summary>
		/// The same string serves as both the script type name and the CSS class.
		/// </summary>
		private const string cSDIPanel = "SDIPanel";

		#region 覆盖的方法
		protected override string GetScriptTypeName()
		{
			return cSDIPanel;
		}

		protected override string GetCssClass()
		{
			return cSDIPanel;
		}

		protected override void EndRender(HtmlTextWriter writer)
		{
			base.EndRender(writer);

			writer.WriteEndTag();
		}
		#endregion
	}
}

namespace Galbenia.Web.Script.UI
{
	public class MDIPanel : ClientPanelBase
	{
		#region 常量相关
		private const string cMDIPanel = "MDIPanel";
		#endregion

		#region 字段
		/// <summary>
		/// These defaults of true match the default values passed with them in InitScript.
		/// </summary>
		private bool showTabHeader = true;
		private bool pageAllowClose = true;
		private bool showPageAllowClose = true;
		private int offsetWidth = 0;
		private PageGroupList pageGroups = new PageGroupList();

		private string bgImage;

		private string onSelected;
		private string onTabItemRightClick;
		private string innerBlockID;

		#endregion

		#region 覆盖的方面
		protected override string GetCssClass()
		{
			return cMDIPanel;
		}

		protected override string GetScriptTypeName()
		{
			return cMDIPanel;
		}

		protected override void InitScript()
		{
			base.InitScript();
			AddScriptEvent("selected", onSelected);
			// Passes the property rather than the field, which returns the same value.
			AddScriptEvent("tabItemRightClick", OnTabItemRightClick);
			AddScriptProperty("offsetWidth", offsetWidth);
			AddScriptProperty("innerBlockID", innerBlockID);
			AddScriptProperty("showTabHeader", showTabHeader, true);
			AddScriptProperty("pageAllowClose", pageAllowClose, true);
			AddScriptProperty("showPageAllowClose", showPageAllowClose, true);

			// A null list, possible through the setter, or an empty one is not sent.
			if (pageGroups != null && pageGroups.Count > 0)
			{
				AddScriptProperty("pageGroups", pageGroups);
			}
		}

		protected override void EndRender(HtmlTextWriter writer)
		{
			// The structure written is: the MDIBar div with a drag handle and an MDITabBar holding
			// a table with one empty row, then the MDIChilds div. The last end tag closes the
			// panel div from ClientPanelBase. There are seven end tags in all.
			base.EndRender(writer);

			//bar条
			writer.WriteBeginDiv();
			writer.WriteClassAttribute("MDIBar");
			if(!string.IsNullOrEmpty(bgImage))
			{
				CssStyleCollection styles = new CssStyleCollection();
				// BgImage is treated as a name passed to Page.GetWebResourceUrl, not as a ready
				// URL.
				styles.BackgroundImageUrl = this.Page.GetWebResourceUrl(bgImage);
				writer.WriteStyleAttribute(styles.Value);
			}
			if (!showTabHeader)
			{
				// The bar is hidden here, but showTabHeader is still sent to the script.
				writer.WriteVisibleAttribute(false);
			}
			//放在最前面的空白，用于拖动文档
			writer.WriteBeginDiv();
			writer.WriteClassAttribute("MDIBarHandle");
			writer.WriteStyleAttribute("float:left");
			writer.WriteEndTag();

			//左侧的标题栏
			writer.WriteBeginDiv();
			writer.WriteClassAttribute("MDITabBar");
			writer.WriteStyleAttribute("float:left;");


			writer.WriteBeginTable(); //左侧的用于加载标签的列表
			writer.WriteClassAttribute("MDITabCaptions");
			writer.WriteTableAttribute();
			writer.WriteBeginTr();
			writer.WriteEndTag();
			writer.WriteEndTag();


			writer.WriteEndTag();

			writer.WriteEndTag();

			//存放窗体视图的区域
			writer.WriteBeginDiv();
			writer.WriteClassAttribute("MDIChilds");
			writer.WriteEndTag();


			writer.WriteEndTag();
		}
		#endregion

		#region 公开的属性
		public int OffsetWidth
		{
			get
			{
				return offsetWidth;
			}
			set
			{
				offsetWidth = value;
			}
		}

		public string InnerBlockID
		{
			get
			{
				return innerBlockID;
			}
			set
			{
				innerBlockID = value;
			}
		}

		public bool ShowTabHeader
		{
			get
			{
				return showTabHeader;
			}
			set
			{
				showTabHeader = value;
			}
		}

		public bool PageAllowClose
		{
			get
			{
				return pageAllowClose;
			}
			set
			{
				pageAllowClose = value;
			}
		}

		public bool ShowPageAllowClose
		{
			get
			{
				return showPageAllowClose;
			}
			set
			{
				showPageAllowClose = value;
			}
		}

		public string BgImage
		{
			get
			{
				return bgImage;
			}
			set
			{
				bgImage = value;
			}
		}

		public PageGroupList PageGroups
		{
			get
			{
				return pageGroups;
			}
			set
			{
				pageGroups = value;
			}
		}

		//事件
		public string OnSelected
		{
			get
			{
				return onSelected;
			}
			set
			{
				onSelected = value;
			}
		}

		public string OnTabItemRightClick
		{
			get
			{
				return onTabItemRightClick;
			}
			set
			{
				onTabItemRightClick = value;
			}
		}
		#endregion

	}

}
