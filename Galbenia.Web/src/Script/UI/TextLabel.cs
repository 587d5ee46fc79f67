/*
 * Renders text as a read-only text input so it can be selected on the page. The value shown is
 * ReplaceText when it is non-empty, otherwise Text, and the same value goes to the client script
 * object as "text". The font, color and size properties forward to the control's Style.
 */
using System.ComponentModel;

namespace Galbenia.Web.Script.UI
{
	/// <summary>
	/// 一个文本内容控件
	/// </summary>
	/// <remarks>
	/// 注：使用这个控件是为了确保数据在页面上可以选择。
	/// 如果一个div中有一段文本希望可以选择，则要将其作为一个input元素渲染出来才可以
	/// </remarks>
	public class TextLabel : WebControl
	{
		private string text;
		private string replaceText;

		protected override string GetCssClass()
		{
			return "TextLabel";
		}

		protected override string GetScriptTypeName()
		{
			return "TextLabel";
		}

		protected override void InitScript()
		{
			base.InitScript();

			this.AddScriptProperty("text", GetText());
		}

		protected override void BeginRender(HtmlTextWriter writer)
		{
			base.BeginRender(writer);
			// The input is opened here; EndRender adds type, readonly and value after the base
			// attributes and then closes it.
			writer.WriteBeginInput();
		}

		protected override void EndRender(HtmlTextWriter writer)
		{
			base.EndRender(writer);
			writer.WriteTypeAttribute("text");
			writer.WriteReadOnlyAttribute(true);
			writer.WriteValueAttribute(GetText());
			writer.WriteEndTag();
		}

		private string GetText()
		{
			// A null or empty ReplaceText falls back to Text.
			return string.IsNullOrEmpty(replaceText) ? text : replaceText;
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
	}
}
