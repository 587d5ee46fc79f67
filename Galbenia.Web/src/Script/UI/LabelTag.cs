/*
 * Renders a text label as a div or a span and exposes click handlers and text to a client script
 * object when needed. The displayed text is ReplaceText when it is non-empty, otherwise Text, with
 * any body text appended; IsMemo turns the result into HTML. The font, color and size properties
 * forward to the control's Style.
 */
using System.ComponentModel;
using Galbenia.Web.Html;

namespace Galbenia.Web.Script.UI
{
	/// <summary>
	/// 表示一段文本
	/// </summary>
	public class LabelTag : WebControl
	{
		private const string cLabel = "Label";
		private string text;
		private bool _wordWrap = true;
		private string replaceText;
		private string onClick;
		private string onDblClick;
		private bool isMemo = false;
		private bool isBlock = false;

		protected override string GetCssClass()
		{
			// With WordWrap off, the label also gets the ellipsis class.
			return _wordWrap ? cLabel : "Label ellipsis";
		}

		protected override string GetScriptTypeName()
		{
			// A script type is named only when the base requires client script or a click or
			// double-click handler is set; otherwise it is null.
			return (NeedClientScript || HasEvent) ? cLabel : null;
		}

		private bool HasEvent
		{
			get
			{
				return !string.IsNullOrEmpty(onClick) || !string.IsNullOrEmpty(onDblClick);
			}
		}

		protected override void InitScript()
		{
			base.InitScript();

			this.AddScriptEvent("click", onClick);
			this.AddScriptEvent("dblClick", onDblClick);
			// The plain text goes to the script only for memo labels or when a replacement exists,
			// so the client still has the original text while the markup shows the replacement.
			if (isMemo || replaceText != null)
			{
				AddScriptProperty("text", text);
			}

			AddScriptProperty("replaceText", replaceText);
			AddScriptProperty("isMemo", isMemo, false);
		}

		protected override void BeginRender(HtmlTextWriter writer)
		{
			base.BeginRender(writer);
			// A div is used when the control has a Label, is IsBlock, or has a LayoutGroup parent;
			// otherwise a span is used.
			if (!string.IsNullOrEmpty(this.Label) || isBlock || parent is LayoutGroup)
			{
				writer.WriteBeginDiv();
			}
			else
			{
				writer.WriteBeginSpan();
			}
		}

		protected override void EndRender(HtmlTextWriter writer)
		{
			if (!string.IsNullOrEmpty(onDblClick))
			{
				// A double-click handler also stops text selection from starting in the browser,
				// and any handler gives a pointer cursor; both are set before base.EndRender runs.
				writer.WriteAttribute("onselectstart", "return false");
			}
			if (HasEvent)
			{
				this.Style.Cursor = "pointer";
			}
			base.EndRender(writer);
			// For example, Text "abc" with ReplaceText "***" writes "***"; a null or empty
			// ReplaceText falls back to Text.
			string textToWrite = string.IsNullOrEmpty(replaceText) ? text : replaceText;
			textToWrite += GetBodyText(writer.Indenting);
			if (isMemo)
			{
				// The conversion runs after the body text is appended, so the body text is
				// converted too.
				textToWrite = HtmlUtils.TextToHtml(textToWrite);
			}
			writer.WriteText(textToWrite);
			writer.WriteEndInlineTag();
		}

		[DefaultValue("")]
		public string Text
		{
			get { return text; }
			set { text = value; }
		}

		[DefaultValue("")]
		public string ReplaceText
		{
			get { return replaceText; }
			set { replaceText = value; }
		}

		[DefaultValue("")]
		public string FontColor
		{
			get { return this.Style.Color; }
			set { this.Style.Color = value; }
		}

		[DefaultValue(0)]
		public int FontSize
		{
			get { return this.Style.FontSize; }
			set { this.Style.FontSize = value; }
		}

		[DefaultValue(false)]
		public bool BoldFont
		{
			get { return this.Style.BoldFont; }
			set { this.Style.BoldFont = value; }
		}

		[DefaultValue(false)]
		public bool UnderlineFont
		{
			get { return this.Style.UnderlineFont; }
			set { this.Style.UnderlineFont = value; }
		}

		[DefaultValue("")]
		public string BackColor
		{
			get { return this.Style.BackgroundColor; }
			set { this.Style.BackgroundColor = value; }
		}

		[DefaultValue(true)]
		public bool WordWrap
		{
			get { return _wordWrap; }
			set { _wordWrap = value; }
		}

		[DefaultValue("")]
		public string OnClick
		{
			get { return onClick; }
			set { onClick = value; }
		}

		[DefaultValue("")]
		public string OnDblClick
		{
			get { return onDblClick; }
			set { onDblClick = value; }
		}

		[DefaultValue("")]
		public string Width
		{
			get { return this.Style.WidthWithUnit; }
			set { this.Style.WidthWithUnit = value; }
		}

		[DefaultValue("")]
		public string Height
		{
			get { return this.Style.HeightWithUnit; }
			set { this.Style.HeightWithUnit = value; }
		}

		/// <summary>
		/// 是否多行文本 (text以open tag形式指定)
		/// </summary>
		[DefaultValue(false)]
		public bool IsMemo
		{
			get { return isMemo; }
			set { isMemo = value; }
		}

		/// <summary>
		/// 要求块状显示 (display:block)
		/// </summary>
		[DefaultValue(false)]
		public bool IsBlock
		{
			get { return isBlock; }
			set { isBlock = value; }
		}
	}
}
