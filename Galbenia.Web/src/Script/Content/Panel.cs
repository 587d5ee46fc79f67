/*
 * Renders a content panel as nested HTML tables: an optional icon cell, a caption row, a body row
 * and, when the chosen style has rounded-corner parameters, image-based top and bottom corner
 * lines. Panel styles are read once from the application configuration section into a static
 * dictionary keyed by name, and each panel resolves and caches its style on first use. The child
 * tags PanelCaption, PanelBody and PanelTabs attach themselves to their parent Panel in DoTag, and
 * EndRender decides which rows to draw from what was attached. PanelTabs also creates a tab
 * caption and adds it to the panel's captions, and Panel passes the tab settings to the client
 * script in InitScript.
 */
using System;
using System.Web;
using Galbenia.Common;
using Galbenia.Web.Configuration;
using Galbenia.Web.Html;

namespace Galbenia.Web.Script.Content
{
	/// <summary>
	/// 面板样式。
	/// </summary>
	class PanelStyle
	{
		/// <summary>
		/// These two fields have no initializer, so the parameterless constructor leaves them null,
		/// and a null RoundedCornerParams makes IsRoundedCorner false.
		/// </summary>
		public readonly string IconCssClass;
		public readonly string RoundedCornerParams;

		/// <summary>
		/// The initializers are the defaults used by the parameterless constructor; the configured
		/// constructor replaces every one of them with the value from the configuration rather than
		/// falling back to these.
		/// </summary>
		public readonly string CssClass = "ContentPanel";
		public readonly string CaptionCssClass = "ContentPanelCaption";
		public readonly string CaptionLeftCssClass = "ContentPanelCaptionLeft";
		public readonly string CaptionTextCssClass = "ContentPanelCaptionText";
		public readonly string CaptionRightCssClass = "ContentPanelCaptionRight";
		public readonly string BodyCssClass = "ContentPanelBody";

        /// <summary>
    /// 面板样式。
    /// </summary>
    public PanelStyle()
    {
    }

    /// <summary>
    /// 面板样式。
    /// </summary>
    /// <param name="info">面板样式配置。</param>
		public PanelStyle (PanelStyleInfo info) : base() 
		{
			CssClass = info.CssClass;
			IconCssClass = info.IconCssClass;
			CaptionCssClass = info.CaptionCssClass;
			CaptionLeftCssClass = info.CaptionLeftCssClass;
			CaptionTextCssClass = info.CaptionTextCssClass;
			CaptionRightCssClass = info.CaptionRightCssClass;
			BodyCssClass = info.BodyCssClass;
			RoundedCornerParams = info.RoundedCornerParams;
		}

    /// <summary>
    /// 面板是否具有圆角效果。
    /// </summary>
		public bool IsRoundedCorner
		{
			// Any non-empty parameter string switches on the rounded-corner path in DoRender and
			// GetCaptionRenderHandler.
			get { return !String.IsNullOrEmpty(RoundedCornerParams); }
		}
	}

	

	/// <summary>
	/// 面板设置
	/// </summary>
	static class PanelSettings
	{
		/// <summary>
		/// Filled once by the static constructor; because the indexer is used instead of Add, a
		/// later configuration entry with a duplicate name replaces an earlier one.
		/// </summary>
		private static System.Collections.Generic.IDictionary<string, PanelStyle> styles;

		static PanelSettings()
		{
			styles = new System.Collections.Generic.Dictionary<string, PanelStyle>();

			// Without a configuration section the dictionary stays empty, and only the default
			// style can still be resolved.
			GalbeniaWebSection section = GalbeniaWebSection.ApplicationSettings.Section;
			if (section != null)
			{
				foreach (PanelStyleInfo styleInfo in section.PanelStyles)
				{
					styles[styleInfo.Name] = new PanelStyle(styleInfo);
				}
			}
		}

    /// <summary>
    /// 取得指定名称的面板样式。
    /// </summary>
    /// <param name="name">面板样式名。</param>
    /// <returns>面板样式</returns>
		public static PanelStyle GetStyle(string name)
		{
			// Null, empty and any casing of "Default" all become the key "Default", so "default"
			// and "DEFAULT" find the same entry.
			bool usesDefaultStyle = String.IsNullOrEmpty(name) || StringUtils.EqualsIgnoreCase(name, "Default");
			if (usesDefaultStyle)
			{
				name = "Default";
			}

			PanelStyle style;
			// Other names are looked up with the dictionary's default comparer, which is
			// case-sensitive, so they must match the configured name exactly.
			if (!styles.TryGetValue(name, out style))
			{
				// A missing "Default" entry falls back to a new style built with the fixed class
				// names above, created again on each call; a missing named style throws instead.
				if (usesDefaultStyle)
				{
					style = new PanelStyle();
				}
				else
				{
					throw new ScriptException("找不到面板样式 " + name);
				}
			}
			return style;
		}
	}

	/// <summary>
	/// 圆角参数。
	/// </summary>
	class RoundedCornerProps
	{
    /// <summary>
    /// 初始化圆角参数。
    /// </summary>
    /// <param name="roundedCornerParams">圆角参数。</param>
		public RoundedCornerProps(string roundedCornerParams)
		{
      // Parses semicolon-separated key:value pairs. For example "images:/img/c; size:5px;
      // border:1px solid gray" yields images "/img/c", size "5px" and border "1px solid gray"
      // after trimming.
      System.Collections.Generic.IDictionary<string, string> dict = 
        new System.Collections.Generic.Dictionary<string, string>();

      foreach (string str in roundedCornerParams.Split(';'))
      {
        // Skips empty segments, such as the one after a trailing semicolon.
        if (String.IsNullOrEmpty(str))
          continue;

        // Each non-empty segment must contain a colon, because pair[1] is read without checking
        // the array length.
        string[] pair = str.Split(':');
        string key = pair[0].Trim();
        string value = pair[1].Trim();
        // Pairs with a blank key or value are ignored; a repeated key keeps its last value.
        if (String.IsNullOrEmpty(key) || String.IsNullOrEmpty(value))
          continue;

        dict[key] = value;
      }

      // The images, size and border keys are all required, since a missing key makes the
      // dictionary indexer throw KeyNotFoundException.
      Images = dict["images"];
      Size = dict["size"];
      Border = dict["border"];
		}  

    /// <summary>
    /// 圆角图片路径。
    /// </summary>
		public readonly string Images;
    /// <summary>
    /// 圆角图片尺寸。
    /// </summary>
		public readonly string Size;
    /// <summary>
    /// 圆角线条。
    /// </summary>
		public readonly string Border;
  }

  /// <summary>
  /// 容纳其他控件并可以设置题头、样式的面板。
  /// </summary>
  [ChildType(new Type[] { typeof(PanelBody), typeof(PanelCaption) }, TypeName = "PanelControl")]
  public class Panel : ContentControl
	{
		// Passed to PanelSettings.GetStyle the first time PanelStyle is read; null selects the
		// default style.
		private string styleName;
		private PanelStyle panelStyle;
		private string caption;
		// Created on the first AddCaption, so it stays null for a panel with no captions, and
		// GetCaptionRenderHandler then returns null.
		private PanelCaptionCollection captionList;
		// Set at most once through SetBody; when it holds a PanelTabs, the panel needs the client
		// script and sends tab properties.
		private PanelBody panelBody;

		private string iconSrc;
		private int iconWidth;
		private int iconHeight;
		// Cache of the parsed RoundedCornerParams, built by the RoundedCornerProps property.
		private RoundedCornerProps roundedCornerProps;

	  /// <summary>
    /// 取得此控件对应的脚本类型。
    /// </summary>
    /// <returns>需要脚本或是带有选项卡的面板时返回“Panel”，否则返回null。</returns>
		protected override string GetScriptTypeName()
		{
			// A tabbed body forces the "Panel" script type even when NeedClientScript is false.
			return NeedClientScript || panelBody is PanelTabs ? "Panel" : null;
		}

    /// <summary>
    /// 取得此面板的样式。
    /// </summary>
		internal PanelStyle PanelStyle
		{
			get
			{
				if (panelStyle == null)
				{
					// The style is cached, so changing StyleName after the first read has no
					// effect; an unknown name makes GetStyle throw ScriptException here.
					panelStyle = PanelSettings.GetStyle(styleName);
				}
				return panelStyle;
			}
		}

    /// <summary>
    /// 是否显示图标。
    /// </summary>
		private bool HasIcon
		{
			get { return !String.IsNullOrEmpty(iconSrc); }
		}

    /// <summary>
    /// 初始化脚本。
    /// </summary>
		protected override void InitScript()
		{
			base.InitScript();
			// Only a tabbed body sends tab state to the client script, matching the condition in
			// GetScriptTypeName.
			if (panelBody is PanelTabs)
			{
				PanelTabs tabs = (PanelTabs)panelBody;
				AddScriptProperty("activeTabIndex", tabs.ActiveTabIndex, 0);
				AddScriptProperty("tabCssClass", tabs.TabCssClass, 0);
				AddScriptProperty("activeTabCssClass", tabs.ActiveTabCssClass, 0);
        AddScriptProperty("activateOnHover", tabs.ActivateOnHover, true);
			}
		}
		
    /// <summary>
    /// 开始渲染。
    /// </summary>
    /// <param name="writer">网页文档对象树编写器。</param>
		protected override void BeginRender(HtmlTextWriter writer)
		{
			base.BeginRender(writer);

			bool hasIcon = HasIcon;
			string cssClass = HtmlUtils.JoinCssClass(this.PanelStyle.CssClass, CssClass);
			// With an icon, an outer one-row table holds the icon cell and a second cell that
			// wraps the panel table, and the joined CSS class goes on that outer table; without an
			// icon it goes on the panel table below.
			if (HasIcon)
			{
				writer.WriteBeginTable();
				writer.WriteTableAttribute(true);
				writer.WriteClassAttribute(cssClass);
				writer.WriteBeginTr();
				writer.WriteBeginTd();
				writer.WriteVAlignAttribute(VAlign.Top);
				// The icon URL is resolved through context.ConvertUrl; IconWidth and IconHeight
				// are 0 when never set.
				Img icon = new Img(context.ConvertUrl(iconSrc), iconWidth, iconHeight, null, this.PanelStyle.IconCssClass);
				icon.Render(writer);
				// Closes the icon cell; the second cell opened next stays open until EndRender
				// closes it together with its row and the outer table.
				writer.WriteEndTag();
				writer.WriteBeginTd();
			}

			// This table is left open here and closed by the final WriteEndTag in DoRender.
			writer.WriteBeginTable();
			writer.WriteTableAttribute();
			if (!hasIcon)
			{
				writer.WriteClassAttribute(cssClass);
			}			
		}

    /// <summary>
    /// 结束渲染。
    /// </summary>
    /// <param name="writer">网页文档对象树编写器。</param>
		protected override void EndRender(HtmlTextWriter writer)
		{
			Style.BorderCollapse = "collapse";
			base.EndRender(writer);

			// A text caption takes precedence: the caption list and panelBody are then not
			// rendered, and the panel's own tag content is used as the body.
			if (!String.IsNullOrEmpty(caption))
			{
				DoRender(writer, this.RenderTextCaption, base.InvokeBody);
			}
			else
			{
				// The body is invoked before the handlers are chosen below, so captions and a body
				// attached while it runs are seen by GetCaptionRenderHandler and
				// GetBodyRenderHandler.
				InvokeBody(writer);
				if ((panelBody is PanelTabs) && !NeedClientScript)
				{
					// A tabbed panel rendered without NeedClientScript gets its ClientID written
					// here as the id attribute.
					writer.WriteIdAttribute(ClientID);
				}

				// Either handler may be null; DoRender then skips that row but still closes the
				// panel table.
				DoRender(writer, this.GetCaptionRenderHandler(), this.GetBodyRenderHandler());
			}

			// Closes the cell, row and outer table opened in BeginRender for the icon layout.
			if (HasIcon)
			{
				writer.WriteEndTag();
				writer.WriteEndTag();
				writer.WriteEndTag();
			}
		}

    /// <summary>
    /// 取得渲染选项卡的处理器。
    /// </summary>
    /// <returns>选项卡渲染处理器。</returns>
		private RenderHandler GetCaptionRenderHandler()
		{
			if (captionList != null)
			{
				// A rounded style wraps the caption list with the top corner line and the side
				// borders.
				return this.PanelStyle.IsRoundedCorner ? 
					new RenderHandler(this.RenderRoundedCornerCaptionList) : new RenderHandler(this.RenderCaptionList);
			}
      return null;
		}

    /// <summary>
    /// 取得渲染主体的处理器。
    /// </summary>
    /// <returns>主体渲染处理器。</returns>
		private RenderHandler GetBodyRenderHandler()
		{
			if (panelBody != null)
			{
				return new RenderHandler(this.RenderPanelBody);
			}
      return null;
		}

		private delegate void RenderHandler(HtmlTextWriter writer);

		// Writes a caption row and a body row into the panel table that BeginRender left open, and
		// always closes that table at the end, even when both handlers are null. With a rounded
		// style the body goes inside a div that carries the body class and side borders, followed
		// by an extra row holding the bottom corner line.
		private void DoRender(HtmlTextWriter writer, RenderHandler doRenderCaption, RenderHandler doRenderBody)
		{
			if (doRenderCaption != null)
			{
				writer.WriteBeginTr();
				writer.WriteBeginTd();
				writer.WriteClassAttribute(this.PanelStyle.CaptionCssClass);
				doRenderCaption.Invoke(writer);
				writer.WriteEndTag();
				writer.WriteEndTag();
			}

			if (doRenderBody != null)
			{
				writer.WriteBeginTr();
				writer.WriteBeginTd();

				// Without rounded corners the body class goes on the cell itself; with them it
				// moves to the inner div so the borders sit on that div.
				bool isRoundedCorner = this.PanelStyle.IsRoundedCorner;
				if (!isRoundedCorner)
				{
					writer.WriteClassAttribute(this.PanelStyle.BodyCssClass);
				}
				else
				{
					writer.WriteBeginDiv();
					writer.WriteClassAttribute(this.PanelStyle.BodyCssClass);
					this.RenderRoundedCornerBorder(writer);
				}

				doRenderBody.Invoke(writer);

				if (isRoundedCorner)
				{
					writer.WriteEndTag();
				}

				writer.WriteEndTag();
				writer.WriteEndTag();

				if (isRoundedCorner)
				{
					writer.WriteBeginTr();
					writer.WriteBeginTd();
					this.RenderRoundedCornerLine(writer, "_bottom_");
					writer.WriteEndTag();
					writer.WriteEndTag();
				}
			}

			writer.WriteEndTag();
		}

		// Writes the text caption as a single div carrying both the left caption class and the
		// caption text class.
		private void RenderTextCaption(HtmlTextWriter writer)
		{
			writer.WriteBeginDiv();
			writer.WriteClassAttribute(HtmlUtils.JoinCssClass(this.PanelStyle.CaptionLeftCssClass, this.PanelStyle.CaptionTextCssClass));
			writer.WriteText(caption);
			writer.WriteEndInlineTag();
		}

		private RoundedCornerProps RoundedCornerProps
		{
			get
			{
				if (roundedCornerProps == null)
				{
					// Parsed only when a rounded style is actually rendered; the parameters must
					// then contain the images, size and border keys.
					roundedCornerProps = new RoundedCornerProps(this.PanelStyle.RoundedCornerParams);
				}
				return roundedCornerProps;
			}
		}

		// Draws the top corner line, then a div with side borders holding the caption list; the
		// corner line closes its own divs, and this method closes only the wrapping div.
		private void RenderRoundedCornerCaptionList(HtmlTextWriter writer)
		{
			this.RenderRoundedCornerLine(writer, "_top_");

			writer.WriteBeginDiv();
			this.RenderRoundedCornerBorder(writer);

			this.RenderCaptionList(writer);

			writer.WriteEndTag();
		}

		// Both side borders use the same border value, written as an inline style on the element
		// most recently opened.
		private void RenderRoundedCornerBorder(HtmlTextWriter writer)
		{
			CssStyleCollection cssStyles = new CssStyleCollection();
			cssStyles.BorderLeft = this.RoundedCornerProps.Border;
			cssStyles.BorderRight = this.RoundedCornerProps.Border;
			writer.WriteStyleAttribute(cssStyles.Value);
		}

		// Draws a corner line as three nested divs: the left image with left padding, the right
		// image anchored right with right padding, and a repeated center strip whose height is the
		// size value. Each image path is Images + prefix + part, so Images "/img/c" with prefix
		// "_top_" gives "/img/c_top_left.gif", "/img/c_top_right.gif" and "/img/c_top_center.gif"
		// before ConvertUrl.
		private void RenderRoundedCornerLine(HtmlTextWriter writer, string prefix)
		{
			CssStyleCollection cssStyles = new CssStyleCollection();
			
			writer.WriteBeginDiv();
			cssStyles.Background = String.Format("url({0}) no-repeat", context.ConvertUrl(this.RoundedCornerProps.Images + prefix + "left.gif"));
			cssStyles.PaddingLeft = this.RoundedCornerProps.Size;
			writer.WriteStyleAttribute(cssStyles.Value);

			cssStyles = new CssStyleCollection();
			writer.WriteBeginDiv();
			cssStyles.Background = String.Format("url({0}) no-repeat right 0px", context.ConvertUrl(this.RoundedCornerProps.Images + prefix + "right.gif"));
			cssStyles.PaddingRight = this.RoundedCornerProps.Size;
			writer.WriteStyleAttribute(cssStyles.Value);

			cssStyles = new CssStyleCollection();
			writer.WriteBeginDiv();
			cssStyles.Background = String.Format("url({0}) repeat-x", context.ConvertUrl(this.RoundedCornerProps.Images + prefix + "center.gif"));
			cssStyles.HeightWithUnit = this.RoundedCornerProps.Size;
			// A font size of 0 keeps the empty strip's height at the configured size rather than
			// the text line height.
			cssStyles.FontSize = 0;
			writer.WriteStyleAttribute(cssStyles.Value);

			writer.WriteEndTag();
			writer.WriteEndTag();
			writer.WriteEndTag();
		}

		private void RenderCaptionList(HtmlTextWriter writer)
		{
			PanelCaption panelCaption;

			// A single caption goes in one div: left alignment uses the left caption class, and
			// every other alignment, including center, is written with align right.
			if (captionList.Count == 1)
			{
				writer.WriteBeginDiv();
				panelCaption = captionList[0];
				if (panelCaption.Align == HAlign.Left)
				{
					writer.WriteClassAttribute(this.PanelStyle.CaptionLeftCssClass);
				}
				else
				{
					writer.WriteAlignAttribute("right");
				}
				panelCaption.RenderTag(writer);
				writer.WriteEndTag();
			}
			else
			{
				// Several captions are laid out in a full-width one-row table with a left cell,
				// one cell per centered caption, and a right cell; the left and right cells are
				// written even when no caption uses them.
				writer.WriteBeginTable();
				writer.WriteTableAttribute();
				writer.WriteWidthAttribute("100%");
				writer.WriteBeginTr();

				PanelCaption firstLeft = captionList.FirstLeft;
				writer.WriteBeginTd();
				// When no caption is left-aligned, firstLeft is null and the left cell gets only
				// the style's left caption class.
				writer.WriteClassAttribute(this.GetPanelCaptionLeftCssClass(firstLeft));
				if (firstLeft != null)
				{
					// Only the first left caption's Width sizes the whole left cell.
					writer.WriteWidthAttribute(firstLeft.Width);
				}
				this.RenderCaptionList(writer, HAlign.Left);
				writer.WriteEndTag();

        // FirstCenter serves only as an existence check; the loop then writes every centered
        // caption in its own cell with its own CssClass.
        if (captionList.FirstCenter != null)
        {
			    foreach (PanelCaption caption in captionList)
			    {
				    panelCaption = caption;
				    if (panelCaption.Align == HAlign.Center)
				    {
					    writer.WriteBeginTd();
					    writer.WriteClassAttribute(panelCaption.CssClass);
					    panelCaption.RenderTag(writer);
					    writer.WriteEndTag();
				    }
			    }
        }

				writer.WriteBeginTd();
				// Joins the style's right caption class with the first right-aligned caption's
				// CssClass, or nothing if there is none.
				writer.WriteClassAttribute(HtmlUtils.JoinCssClass(this.PanelStyle.CaptionRightCssClass, GetPanelCaptionCssClass(captionList.FirstRight)));
				writer.WriteAlignAttribute(HAlign.Right);
				this.RenderCaptionList(writer, HAlign.Right);
				writer.WriteEndTag();

				writer.WriteEndTag();
				writer.WriteEndTag();
			}
		}

		// A tab caption in the left cell drops the style's left caption class and keeps only its
		// own CssClass.
		private string GetPanelCaptionLeftCssClass(PanelCaption firstLeft)
		{
			string result = this.PanelStyle.CaptionLeftCssClass;
			if (firstLeft is PanelTabCaption)
			{
				result = null;
			}
			return HtmlUtils.JoinCssClass(result, GetPanelCaptionCssClass(firstLeft));
		}

		private static string GetPanelCaptionCssClass(PanelCaption panelCaption)
		{
			return panelCaption == null ? null: panelCaption.CssClass;
		}

		// Renders, in list order, every caption whose alignment matches into the current cell.
		private void RenderCaptionList(HtmlTextWriter writer, HAlign align)
		{
			foreach (PanelCaption caption in captionList)
			{
				if (caption.Align == align)
				{
					caption.RenderTag(writer);
				}
			}
		}

		private void RenderPanelBody(HtmlTextWriter writer)
		{
			if (panelBody != null)
			{
				panelBody.RenderTag(writer);
			}
		}

    /// <summary>
    /// 面板样式名。
    /// </summary>
		public string StyleName
		{
			get { return styleName; }
			set { styleName = value; }
		}

    /// <summary>
    /// 面板提题头。
    /// </summary>
		public string Caption
		{
			get { return caption; }
			set { caption = value; }
		}

    /// <summary>
    /// 面板宽度。
    /// </summary>
		public string Width
		{
			// Stored in the control's Style as a width with unit, not in a field of its own.
			get { return Style.WidthWithUnit; }
			set { Style.WidthWithUnit = value; }
		}
		
		internal void AddCaption(PanelCaption item)
		{
			if (captionList == null)
			{
				captionList = new PanelCaptionCollection();
			}

			captionList.Add(item);
		}

		// PanelBody and PanelTabs both attach through here, so a second body of either kind throws
		// ScriptException.
		internal void SetBody(PanelBody body)
		{
			if (panelBody != null)
			{
				throw new ScriptException("Panel 中只能有一个 PanelBody");
			}

			panelBody = body;
		}

    /// <summary>
    /// 图标地址。
    /// </summary>
		public string IconSrc
		{
			get { return iconSrc; }
			set { iconSrc = value; }
		}

    /// <summary>
    /// 图标宽度。
    /// </summary>
		public int IconWidth
		{
			get { return iconWidth; }
			set { iconWidth = value; }
		}

    /// <summary>
    /// 图标高度。
    /// </summary>
		public int IconHeight
		{
			get { return iconHeight; }
			set { iconHeight = value; }
		}
	}

  /// <summary>
  /// 面板标头的集合。
  /// </summary>
  class PanelCaptionCollection : System.Collections.Generic.List<Script.Content.PanelCaption>
  {
		/// <summary>
		/// Each of these properties scans the list on every call and returns the first caption with
		/// that alignment, or null.
		/// </summary>
		public PanelCaption FirstLeft
		{
			get { return GetFirst(HAlign.Left); }
		}

		public PanelCaption FirstCenter
		{
			get { return GetFirst(HAlign.Center); }
		}

		public PanelCaption FirstRight
		{
			get { return GetFirst(HAlign.Right); }
		}

		private PanelCaption GetFirst(HAlign align)
		{
			foreach (PanelCaption caption in this)
			{
				if (caption.Align == align)
				{
					return caption;
				}
			}
			return null;
		}
  }

	/// <summary>
	/// 面板的题头
	/// </summary>
  [ChildType(new Type[] {  }, TypeName = "Control")]
  public class PanelCaption : ContentTag
	{
		private Panel panel;
		private string text;
		private string width;

    /// <summary>
    /// 执行标签。
    /// </summary>
    /// <param name="writer">网页文档对象树编写器。</param>
		public override void DoTag(HtmlTextWriter writer)
		{
			// The parent must be a Panel; the reference is kept because DoRender reads the panel's
			// style for the text class.
			if (parent == null || !(parent is Panel))
			{
				throw new ScriptTagException("请把 <PanelCaption> 标签放到 <Panel> 标签内");
			}

			panel = (Panel)parent;
			panel.AddCaption(this);
		}

    /// <summary>
    /// 执行渲染。
    /// </summary>
    /// <param name="writer">网页文档对象树编写器。</param>
		protected override void DoRender(HtmlTextWriter writer)
		{
			// Text is written in a span with the style's caption text class, before the tag's own
			// content.
			if (!String.IsNullOrEmpty(text))
			{
				writer.WriteBeginSpan();
				writer.WriteClassAttribute(panel.PanelStyle.CaptionTextCssClass);
				writer.WriteText(text);
				writer.WriteEndTag();
			}
			InvokeBody(writer);
		}

    /// <summary>
    /// 标头相对于其所在面板的位置。
    /// </summary>
		public HAlign Align
		{
			get { return align; }
			set { align = value; }
		}

    /// <summary>
    /// 标头中的文本。
    /// </summary>
		public string Text
		{
			get { return text; }
			set { text = value; }
		}

    /// <summary>
    /// 标头的宽度。
    /// </summary>
		public string Width
		{
			get { return width; }
			set { width = value; }
		}

    #region Fields

    // Defaults to Left, so a caption without Align lands in the left cell.
    private HAlign align = HAlign.Left;

    #endregion     
	}

  /// <summary>
  /// 面板的主体
  /// </summary>
  [ChildType(new Type[] { }, TypeName = "Control")]
  public class PanelBody : ContentTag
	{
    /// <summary>
    /// 执行标签。
    /// </summary>
    /// <param name="writer">网页文档对象树编写器。</param>
		public override void DoTag(HtmlTextWriter writer)
		{
			// Registers this body with the parent Panel, which rejects a second body.
			if (parent == null || !(parent is Panel))
			{
				throw new ScriptTagException("请把 <PanelBody> 标签放到 <Panel> 标签内");
			}

			Panel panel = (Panel)parent;
			panel.SetBody(this);
		}

    /// <summary>
    /// 执行渲染。
    /// </summary>
    /// <param name="writer">网页文档对象树编写器。</param>
		protected override void DoRender(HtmlTextWriter writer)
		{
			InvokeBody(writer);
		}
	}

  /// <summary>
  /// 面板选项卡的集合。
  /// </summary>
  class PanelTabCollection : System.Collections.Generic.List<PanelTab>
  {
  }

  #region PanelTabs

  /// <summary>
  /// 带选项卡的面板主体。
  /// </summary>
  [ChildType(new Type[] {typeof(PanelTab)}, TypeName = "PanelTabsControl")]
  public class PanelTabs : PanelBody
	{
		#region Fields

		// Copied to the generated tab caption during DoTag, so a change made after DoTag does not
		// reach that caption.
		private HAlign align = HAlign.Left;
		// Defaults to 0, so the first tab is active unless another index is set.
		private int activeTabIndex;
		private string tabCssClass;
		private string activeTabCssClass;

		private Panel panel;
		private PanelTabCollection tabs = new PanelTabCollection();

        /// <summary>
        /// 选项卡加入控件的事件处理是否使用hover事件。
        /// </summary>
        private bool activateOnHover = true;

		#endregion

    /// <summary>
    /// 执行标签。
    /// </summary>
    /// <param name="writer">网页文档对象树编写器。</param>
		public override void DoTag(HtmlTextWriter writer)
		{
			if (parent == null || !(parent is Panel))
			{
				throw new ScriptTagException("请把 <PanelTabs> 标签放到 <Panel> 标签内");
			}

			panel = (Panel)parent;
			panel.SetBody(this);
			
			// The generated caption shares this tabs list, so tabs added while the body is invoked
			// below are visible to it when it renders.
			PanelTabCaption tabCaption = CreateControl<PanelTabCaption>();
			tabCaption.Parent = panel;
			tabCaption.Panel = panel;
			tabCaption.Tabs = tabs;
			tabCaption.Align = align;
			// The PanelTabs CSS class is given to the tab caption, which then becomes the left
			// cell's class when the caption is left-aligned.
			tabCaption.CssClass = this.CssClass;
			panel.AddCaption(tabCaption);

			InvokeBody(writer);
		}

    /// <summary>
    /// 执行渲染。
    /// </summary>
    /// <param name="writer">网页文档对象树编写器。</param>
	protected override void DoRender(HtmlTextWriter writer)
		{
			// Renders the tabs in the order they were added.
			foreach (PanelTab tab in tabs)
			{
				tab.RenderTag(writer);
			}
		}

    /// <summary>
    /// 选项卡的左、右对齐方式。
    /// </summary>
		public HAlign Align
		{
			get { return align; }
			set { align = value; }
		}

    /// <summary>
    /// 指定活动选项卡的索引。如果没有活动选项卡，设为-1。
    /// </summary>
		public int ActiveTabIndex
		{
			get { return activeTabIndex; }
			set { activeTabIndex = value; }
		}

		internal void AddTab(PanelTab tab)
		{
			tabs.Add(tab);
		}

		internal bool GetIsActive(PanelTab tab)
		{
			// IndexOf returns -1 for a tab that is not in the list, and that compares equal when
			// ActiveTabIndex is -1.
			return this.GetIsActive(IndexOf(tab));
		}

    /// <summary>
    /// 判断指定位置的选项卡是否活动。
    /// </summary>
    /// <param name="tabIndex">选项卡的索引值。</param>
    /// <returns>确定当前选项卡是否是活动选项卡</returns>
		internal bool GetIsActive(int tabIndex)
		{
			// For example ActiveTabIndex 2 makes the third tab active, and -1 makes none of the
			// listed tabs active.
			return tabIndex == activeTabIndex;
		}

    /// <summary>
    /// 取得指定选项卡的索引。
    /// </summary>
    /// <param name="tab">选项卡。</param>
    /// <returns>选项卡的索引值。</returns>
		internal int IndexOf(PanelTab tab)
		{
			return tabs.IndexOf(tab);
		}

    /// <summary>
    /// 所有未活动选项卡的 CSS 类名。
    /// </summary>
		public string TabCssClass
		{
			get { return tabCssClass; }
			set { tabCssClass = value; }
		}

    /// <summary>
    /// 活动选项卡的 CSS 类名。
    /// </summary>
		public string ActiveTabCssClass
		{
			get { return activeTabCssClass; }
			set { activeTabCssClass = value; }
		}

    /// <summary>
    /// 取得选项卡所在的面板。
    /// </summary>
    /// <value>The panel.</value>
    internal Panel Panel
    {
      get {return panel;}
    }

    /// <summary>
    /// 选项卡加入控件的事件处理是否使用hover事件，默认为 true。
    /// </summary>
    public bool ActivateOnHover
    {
        get { return this.activateOnHover; }
        set { this.activateOnHover = value; }
    }
  }

  #endregion

}
