/*
 * Defines the script-tag content controls that turn a fixed property or a value from the current
 * data row into HTML. These include command links, hidden inputs, text spans, edit inputs, CDATA
 * blocks, bookmarks, links, images and floating hints. Most controls resolve their value through
 * the ContentTag helpers GetDataText, GetRowDataText, GetRowDataValue or GetDataNumberText. Many
 * of them open an element, write its attributes, call InvokeBody so child tags render inside it,
 * and then close it with WriteEndTag. MenuLink and SetActiveMenuLink share one context variable:
 * SetActiveMenuLink stores a name, and each MenuLink rendered afterwards compares that name with
 * its own Name to decide whether it is active.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Galbenia.Web.Html;
using Galbenia.Web.Script.UI;

namespace Galbenia.Web.Script.Content {
	/// <summary>
	/// Renders an anchor whose href is "javascript:;", so a click does not navigate; the Command
	/// value is carried in a custom _command attribute instead.
	/// </summary>
	[ChildType(typeof(LinkCommandParam), TypeName = "LinkCommandControl")]
	public class LinkCommand : CommandControl {
		//override
		protected override void DoRender(HtmlTextWriter writer) {
			writer.WriteBeginA();
			writer.WriteHrefAttribute("javascript:;");

			writer.WriteClassAttribute(string.IsNullOrEmpty(CssClass) ? "LinkCommand" : CssClass);
			writer.WriteStyleAttribute(Style.Value);
			writer.WriteAttribute("_command", Command);

			// An icon is drawn when either icon or iconSrc is set; if both are set, iconSrc wins.
			bool hasIcon = !string.IsNullOrEmpty(icon) || !string.IsNullOrEmpty(iconSrc);
			if (hasIcon) {
				// icon is treated as an embedded web-resource name resolved by
				// Page.GetWebResourceUrl, while iconSrc is a URL passed through
				// context.ConvertUrl.
				string src = string.IsNullOrEmpty(iconSrc) ? this.Page.GetWebResourceUrl(icon) : context.ConvertUrl(iconSrc);
				Img img = new Img(src, iconWidth, iconHeight);
				img.Hint = iconHint;

				//如果一行里有几个图标的话(如 AppList)，文字就不容易对齐
				//通过打开FireBug看，发现文字对齐了，图片却超出了行高
				img["align"] = "absbottom";
				img.Style = "margin: 1px 3px 1px 1px";
				img.Render(writer);
			}

			// The text is written after the icon, so the icon sits to its left; GetDataText
			// receives both the fixed Text and DataField.
			writer.WriteText(GetDataText(text, DataField));

			// Child tags render inside the anchor after the text, before the anchor is closed.
			InvokeBody(writer);
			writer.WriteEndTag();
		}

		//properties
		public string Text {
			get { return text; }
			set { this.text = value; }
		}
		public string Icon {
			get { return icon; }
			set { this.icon = value; }
		}
		public string IconSrc {
			get { return iconSrc; }
			set { this.iconSrc = value; }
		}
		public string IconHint {
			get { return this.iconHint; }
			set { this.iconHint = value; }
		}
		public int IconWidth {
			get { return this.iconWidth; }
			set { this.iconWidth = value; }
		}
		public int IconHeight {
			get { return this.iconHeight; }
			set { this.iconHeight = value; }
		}

		//fields
		private string text;
		private string icon, iconSrc, iconHint;
		/// <summary>
		/// Icons are 16 by 16 pixels unless IconWidth or IconHeight is set.
		/// </summary>
		private int iconWidth = 16;
		private int iconHeight = 16;
	}

	/// <summary>
	/// Base for controls that carry a Command string; LinkCommand writes it to the _command
	/// attribute.
	/// </summary>
	public abstract class CommandControl : ContentTag {
		//properties
		public string Command {
			get { return this.command; }
			set { this.command = value; }
		}

		//fields
		private string command;
	}

	/// <summary>
	/// Renders a hidden input named after DataField; an empty DataField throws
	/// MissingAttributeException because the input would have no name.
	/// </summary>
	public class DataHidden : ContentTag {
		//override
		protected override void DoRender(HtmlTextWriter writer) {
			if (string.IsNullOrEmpty(DataField)) {
				throw new MissingAttributeException("DataField");
			}
			writer.WriteBeginInput();
			writer.WriteTypeAttribute("hidden");
			writer.WriteNameAttribute(DataField);

			WriteValue(writer);

			writer.WriteEndTag();
		}

		//vitual
		protected virtual void WriteValue(HtmlTextWriter writer) {
			// An explicit Value takes precedence over the row value; if both are null, no value
			// attribute is written. For example, Value = 5 gives value="5".
			object value = this._value ?? this.GetRowDataValue();
			if (value != null) {
				writer.WriteValueAttribute(value.ToString());
			}
		}

		//properties
		public object Value {
			get { return this._value; }
			set { this._value = value; }
		}

		//fields
		private object _value;
	}

	/// <summary>
	/// Same as DataHidden, but the fallback value comes from GetDataNumberText with an empty
	/// default text.
	/// </summary>
	public class DataNumberHidden : DataHidden {
		protected override void WriteValue(HtmlTextWriter writer) {
			object strValue = this.Value ?? GetDataNumberText("", DataField);
			if (strValue != null) {
				writer.WriteValueAttribute(strValue.ToString());
			}
		}
	}

	/// <summary>
	/// Behaves exactly like DataHidden; it exists as a separate type so that LinkCommand's
	/// ChildType attribute can name it.
	/// </summary>
	public class LinkCommandParam : DataHidden {
	}

	/// <summary>
	/// 显示文本的控件，一般用继承。
	/// </summary>
	public abstract class CustomText : ContentTag {
		protected void RenderText(HtmlTextWriter writer, string text) {
			RenderText(writer, text, null);
		}
		/// <summary>
		/// Writes a span carrying the class and style attributes; a title attribute is added only
		/// when hint is non-empty.
		/// </summary>
		protected void RenderText(HtmlTextWriter writer, string text, string hint) {
			writer.WriteBeginSpan();
			writer.WriteClassAttribute(CssClass);

			//转成html可现实的字符
			if (isMemo) {
				// Only memo controls (DataMemo sets isMemo) run the text through TextToHtml;
				// keepWhiteSpace is passed along as its second argument.
				text = Html.HtmlUtils.TextToHtml(text, keepWhiteSpace);
			}

			writer.WriteStyleAttribute(Style.Value);
			if (!string.IsNullOrEmpty(hint)) {
				writer.WriteTitleAttribute(hint);
			}

			writer.WriteText(text);
			// Child tags render inside the span, after the text.
			InvokeBody(writer);
			writer.WriteEndInlineTag();
		}

		//properties
		public string Text {
			get { return this.text; }
			set { this.text = value; }
		}
		/// <summary>
		/// FontColor maps onto Style.Color, so the colour ends up in the style attribute.
		/// </summary>
		public string FontColor {
			get { return this.Style.Color; }
			set { this.Style.Color = value; }
		}

		protected string text;
		protected bool isMemo;
		protected bool keepWhiteSpace;
	}

	public class DataDate : CustomText {
		protected override void DoRender(HtmlTextWriter writer) {
			RenderText(writer, GetText(this.GetRowDataValue()));
		}

		/// <summary>
		/// Null and DBNull both yield an empty string. A DateTime is formatted with the yyyy-MM-dd
		/// pattern, which drops the time part. Every other type falls back to ToString.
		/// </summary>
		internal static string GetText(object value) {
			string text = string.Empty;
			if (value != null && value != DBNull.Value) {
				if (value.GetType() == typeof(DateTime)) {
					text = ((DateTime)value).ToString("yyyy-MM-dd");
				} else {
					text = value.ToString();
				}
			}
			return text;
		}
	}

	public class DataText : CustomText {
		protected override void DoRender(HtmlTextWriter writer) {
			// The hint is read from the row field named by DataHintField and becomes the span's
			// title attribute.
			RenderText(writer, GetDataText(text, DataField), this.GetRowDataText(dataHintField));
		}

		public string DataHintField {
			get { return this.dataHintField; }
			set { this.dataHintField = value; }
		}
		private string dataHintField;
	}

	public class DataNumber : CustomText {
		protected override void DoRender(HtmlTextWriter writer) {
			string strValue = GetDataNumberText(text, DataField);
			RenderText(writer, strValue);
		}
	}

	/// <summary>
	/// RaiseRender writes the opening input with its name, class and value but leaves the tag open,
	/// so each DoRender can append its EditType attributes before WriteEndTag.
	/// </summary>
	public class DataTextEdit : ContentTag {
		//properties
		public string Text {
			get { return this.text; }
			set { this.text = value; }
		}

		//protected
		protected void RaiseRender(HtmlTextWriter writer) {
			writer.WriteBeginInput();
			writer.WriteNameAttribute(DataField);
			// Falls back to the Edit class when CssClass is empty.
			writer.WriteClassAttribute(string.IsNullOrEmpty(CssClass) ? "Edit" : CssClass);
			writer.WriteValueAttribute(GetDataText(text, DataField));
		}

		//private
		protected override void DoRender(HtmlTextWriter writer) {
			RaiseRender(writer);
			writer.WriteAttribute("EditType", "TextEdit");
			writer.WriteEndTag();
		}

		private string text;
	}

	public class DataNumberEdit : DataTextEdit {
		//protected
		protected override void DoRender(HtmlTextWriter writer) {
			RaiseRender(writer);
			writer.WriteAttribute("EditType", "NumberEdit");
			// The NumberType enum is written as its integer value, not its name.
			writer.WriteAttribute("NumberType", ((int)NumberType).ToString());
			writer.WriteEndTag();
		}

		//properties
		public NumberType NumberType {
			get { return numberType; }
			set { numberType = value; }
		}
		private NumberType numberType;
	}

	public class DataCDATA : ContentTag {
		//override
		protected override void DoRender(HtmlTextWriter writer) {
			// No element is written; the text is either wrapped in a CDATA section or, when
			// TextOnly is set, written as is. For example, the text a<b becomes
			// "<![CDATA[\na<b]]>\n".
			string text = GetDataText(this.text, DataField);
			if (!this.textOnly) {
				text = "<![CDATA[\n" + text + "]]>\n";
			}
			writer.WriteText(text);
		}

		//implement
		public string Text {
			get { return text; }
			set { text = value; }
		}
		public bool TextOnly {
			get { return textOnly; }
			set { textOnly = value; }
		}

		private string text;
		private bool textOnly;
	}

	/// <summary>
	/// A DataText whose constructor sets isMemo, so RenderText converts the text through
	/// TextToHtml; KeepWhiteSpace sets that call's whitespace flag.
	/// </summary>
	public class DataMemo : DataText {
		//override
		public DataMemo() {
			this.isMemo = true;
		}

		//properties
		public bool KeepWhiteSpace {
			get { return this.keepWhiteSpace; }
			set { this.keepWhiteSpace = value; }
		}
	}

	/// <summary>
	/// 显示书签，从 DataTable 里获取用于作为书签的值。
	/// </summary>
	public class DataBookmark : ContentTag {
		/// <summary>
		/// Writes an anchor whose name attribute is the current row's text, so other links can
		/// target it as a bookmark.
		/// </summary>
		protected override void DoRender(HtmlTextWriter writer) {
			new Html.A() {
				["name"] = GetRowDataText()
			}.Render(writer);
		}
	}

	/// <summary>
	/// Holds the text, URL, hint and target shared by the link controls; target defaults to _blank.
	/// </summary>
	public abstract class CustomLink : ContentTag {
		//properties
		public string Text {
			get { return this.text; }
			set { this.text = value; }
		}
		public string Url {
			get { return this.url; }
			set { this.url = value; }
		}
		public string Hint {
			get { return this.hint; }
			set { this.hint = value; }
		}
		public string Target {
			get { return this.target; }
			set { this.target = value; }
		}

		//fields
		protected string text;
		protected string url, hint;
		protected string target = "_blank";
	}

	public class Link : CustomLink {
		//override
		protected override void DoRender(HtmlTextWriter writer) {
			// Url is required; it is passed through context.ConvertUrl before rendering.
			if (string.IsNullOrEmpty(url)) {
				throw new MissingAttributeException("Url");
			}
			new Html.A(context.ConvertUrl(url), text, target, hint, CssClass).Render(writer);
		}
	}

	public class MenuLink : CustomLink {
		//override
		protected override void DoRender(HtmlTextWriter writer) {
			if (string.IsNullOrEmpty(url)) {
				throw new MissingAttributeException("Url");
			}

			// Decides whether this link is active by three tests, in order: a URL comparison
			// chosen by ActiveType, then ActiveRegex matched against the request's path and query,
			// then the name stored by SetActiveMenuLink. The first test that succeeds ends the
			// checks. When the link is active and ActiveCssClass is set, that class replaces
			// CssClass.
			Uri uri = context.Request.Url;

			string convertedUrl = context.ConvertUrl(url);

			string linkUrl;
			// A "~/" URL is used as converted. Any other URL is resolved against the request URL
			// and reduced to its PathAndQuery, so relative links compare as full paths. For
			// example, a converted list.aspx against /shop/cart.aspx becomes /shop/list.aspx.
			if (url.StartsWith("~/")) {
				linkUrl = convertedUrl;
			} else {
				linkUrl = new Uri(uri, convertedUrl).PathAndQuery;
			}

			// curUrl includes the query string, so the default Equals comparison needs the query
			// strings to match too.
			string curUrl = uri.PathAndQuery;

			bool isActiveLink = CompareUrl(linkUrl, curUrl);

			if (!isActiveLink && !string.IsNullOrEmpty(this.activeRegex)) {
				isActiveLink = System.Text.RegularExpressions.Regex.IsMatch(curUrl, this.activeRegex);
			}

			if (!isActiveLink && !string.IsNullOrEmpty(this.name) && context.VariableExists(ActiveMenuLinkNameKey)) {
				isActiveLink = (string)context[ActiveMenuLinkNameKey] == this.name;
			}

			// The href uses convertedUrl; linkUrl serves only the comparison.
			var a = new Html.A(convertedUrl, text, target, hint, CssClass);
			if (isActiveLink && !string.IsNullOrEmpty(this.activeCssClass)) {
				a.CssClass = this.activeCssClass;
			}

			a.Render(writer);
		}

		/// <summary>
		/// StartsWith treats any URL under the link as active, for example /shop/ against
		/// /shop/cart.aspx. SameDir compares only the directory parts. Any other ActiveType
		/// requires an exact string match.
		/// </summary>
		private bool CompareUrl(string linkUrl, string curUrl) {
			switch (this.activeType) {
			case MenuLinkActiveType.StartsWith:
				return curUrl.StartsWith(linkUrl);
			case MenuLinkActiveType.SameDir:
				return GetUrlDir(curUrl) == GetUrlDir(linkUrl);
			default:
				return curUrl == linkUrl;
			}
		}

		/// <summary>
		/// Returns the text before the last slash, for example /shop/cart.aspx gives /shop; a URL
		/// without a slash is returned whole.
		/// </summary>
		private static string GetUrlDir(string url) {
			int iLastDash = url.LastIndexOf('/');
			return iLastDash >= 0 ? url.Substring(0, iLastDash) : url;
		}

		//properties
		public string ActiveCssClass {
			get { return this.activeCssClass; }
			set { this.activeCssClass = value; }
		}
		public MenuLinkActiveType ActiveType {
			get { return activeType; }
			set { this.activeType = value; }
		}
		public string ActiveRegex {
			get { return activeRegex; }
			set { this.activeRegex = value; }
		}
		public string Name {
			get { return name; }
			set { name = value; }
		}

		//fields
		internal const string ActiveMenuLinkNameKey = "__ActiveMenuLinkName";

		/// <summary>
		/// By default a link is active only on an exact URL match.
		/// </summary>
		private MenuLinkActiveType activeType = MenuLinkActiveType.Equals;
		private string activeCssClass;
		private string activeRegex;
		private string name;
	}

	public class SetActiveMenuLink : Tag {
		/// <summary>
		/// Produces no output and only stores Name in the context, so it affects only MenuLinks
		/// rendered after it; an empty Name throws MissingAttributeException.
		/// </summary>
		public override void DoTag(HtmlTextWriter writer) {
			if (string.IsNullOrEmpty(name)) {
				throw new MissingAttributeException("Name");
			}
			context[MenuLink.ActiveMenuLinkNameKey] = name;
		}

		public string Name {
			get { return this.name; }
			set { this.name = value; }
		}
		private string name;
	}

	public class DataLink : CustomLink {
		/// <summary>
		/// DataTextField is another name for the inherited DataField.
		/// </summary>
		public string DataTextField {
			get { return DataField; }
			set { DataField = value; }
		}
		public string DataUrlField {
			get { return dataUrlField; }
			set { this.dataUrlField = value; }
		}
		public string DataHintField {
			get { return dataHintField; }
			set { this.dataHintField = value; }
		}

		protected override void DoRender(HtmlTextWriter writer) {
			// Either a DataUrlField or a non-null Url must be given.
			if (string.IsNullOrEmpty(dataUrlField) && this.url == null) {
				throw new MissingAttributeException("DataUrlField 或 Url");
			}

			// Text, URL and hint are each resolved by GetDataText from the fixed property and its
			// data field.
			string text = this.GetDataText(this.Text, this.DataTextField);
			string url = this.GetDataText(this.Url, this.DataUrlField);
			string hint = this.GetDataText(this.Hint, this.DataHintField);
			new A(context.ConvertUrl(url), text, Target, hint, CssClass).Render(writer);
		}

		private string dataUrlField;
		private string dataHintField;
	}

	public class DataImage : ContentTag {
		//properties
		public string Src {
			get { return this.src; }
			set { this.src = value; }
		}
		public string DataSrcField {
			get { return dataSrcField; }
			set { this.dataSrcField = value; }
		}
		public int Width {
			get { return this.width; }
			set { this.width = value; }
		}
		public int Height {
			get { return this.height; }
			set { this.height = value; }
		}
		public HAlign HAlign {
			get { return this.hAlign; }
			set { this.hAlign = value; }
		}
		public string Url {
			get { return this.url; }
			set { this.url = value; }
		}
		public string DataUrlField {
			get { return dataUrlField; }
			set { this.dataUrlField = value; }
		}
		public string Hint {
			get { return this.hint; }
			set { this.hint = value; }
		}
		public string DataHintField {
			get { return this.dataHintField; }
			set { this.dataHintField = value; }
		}

		public string Target {
			get { return this.target; }
			set { this.target = value; }
		}
		public string Command {
			get { return this.command; }
			set { this.command = value; }
		}

		//override
		protected override void DoRender(HtmlTextWriter writer) {
			// Places the image in a single-cell, full-width table so that HAlign can align it
			// inside the cell.
			writer.WriteBeginTable();
			writer.WriteTableAttribute();
			writer.WriteAttribute("width", "100%");
			writer.WriteBeginTr();
			writer.WriteBeginTd();

			writer.WriteAttribute("_command", Command);
			// The align attribute is written only when the alignment is not Left.
			if (hAlign != HAlign.Left) {
				writer.WriteAttribute("align", HtmlTextWriter.HAlignToString(this.HAlign, true));
			}

			// A source is required, taken from Src or DataSrcField.
			string src = GetDataText(Src, DataSrcField);
			if (string.IsNullOrEmpty(src)) {
				throw new MissingAttributeException("DataSrcField 或 Src");
			}

			string hint = GetDataText(Hint, DataHintField);
			string url = GetDataText(Url, DataUrlField);

			Html.Img img = new Html.Img(context.ConvertUrl(src), width, height, hint, CssClass);
			// When a URL resolves, the image is wrapped in an anchor that has no text and the
			// image as its only child; otherwise the bare image is written.
			if (string.IsNullOrEmpty(url)) {
				img.Render(writer);
			} else {
				new Html.A(context.ConvertUrl(url), null, Target).AppendChild(img).Render(writer);
			}

			// These three end tags close the cell, row and table opened above.
			writer.WriteEndTag();
			writer.WriteEndTag();
			writer.WriteEndTag();
		}

		//fields
		private string src;
		private string dataSrcField;
		private int width;
		private int height;
		private HAlign hAlign = HAlign.Left;
		private string url;
		private string dataUrlField;
		private string target = "_blank";
		private string hint;
		private string dataHintField;
		private string command;
	}

	public abstract class CustomFloatHint : ContentTag {
		protected void RenderFloatHint(HtmlTextWriter writer, string text) {
			// The hint must be a child of an IFloatHintControl; its ID is the owner's ID plus
			// "_hint", and SetHintID passes that ID back to the parent.
			if (!(parent is IFloatHintControl)) {
				throw new ScriptTagException("请把 <FloatHint> 标签放到 IFloatHintControl 类型标签内");
			}

			IFloatHintControl hintedControl = (IFloatHintControl)parent;

			string hintID = hintedControl.GetHintOwnerID() + "_hint";

			//告诉控件，它已经有了浮动提示
			hintedControl.SetHintID(hintID);

			writer.WriteBeginDiv();
			writer.WriteClassAttribute(string.IsNullOrEmpty(CssClass) ? "FloatHint" : CssClass);
			writer.WriteIdAttribute(hintID);

			CssStyleCollection styles = new CssStyleCollection();
			// Firefox gets min-width and other browsers get width, both from the Width property.
			if (context.Browser.IsFirefox) {
				styles.MinWidthWithUnit = this.width;
			} else {
				styles.WidthWithUnit = this.width;
			}
			// The div starts hidden and absolutely positioned.
			styles.Hidden = true;
			styles.Position = "absolute";

			//left,top 只是一个标记用于设定 hint 的初始位置，在浏览器端真正 append 到 body 里时将会更改
			styles.AdditionalValue = "left:0px;top:0px;";

			writer.WriteStyleAttribute(styles.Value);

			if (text != null) {
				writer.WriteText(text);
			}

			InvokeBody(writer);

			writer.WriteEndTag();
		}

		//properties
		public string Width {
			get { return this.width; }
			set { this.width = value; }
		}

		private string width;
	}

	public class DataFloatHint : CustomFloatHint {
		protected override void DoRender(HtmlTextWriter writer) {
			// The hint text comes from the current row.
			RenderFloatHint(writer, this.GetRowDataText());
		}
	}
}
