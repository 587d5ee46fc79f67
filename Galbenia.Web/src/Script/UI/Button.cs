/*
 * Renders a text button, optionally with a left icon, and passes its client settings to script. A
 * normal button is written as a button element with the Button CSS class. A flat one is written as
 * a div with the SpeedButton class and its text in a span. EndRender may first set a width
 * estimated from the text, and then wraps an icon and the text in a one-row table. The subclasses
 * preset ID, kind, text and cancel flag for OK, Cancel and Close buttons, turn flat on, or change
 * the script type.
 */
namespace Galbenia.Web.Script.UI
{
	using System;

    [ChildType(new Type[]{typeof(Galbenia.Web.Script.Actions.Report)}, TypeName="Action")]
    public class Button : CustomButton
	{
        private const string cButton = "Button";

        // Protected so the preset subclasses can assign default text directly in their
        // constructors.
        protected string text;
		private string iconSrc;
		private string icon;
		private string hoverIcon;
		private bool flat;
		private bool cancel;
		private string popupMenu;
        private Shortcut shortcut;
		private string rightIcon;
		private string onRightIconClick;

        protected override string GetCssClass()
        {
            return flat ? "SpeedButton" : cButton;
        } 

        protected override string GetScriptTypeName()
        {
            return cButton;
        }

        protected override void InitScript()
        {
			base.InitScript();
            AddScriptProperty("popupMenu", popupMenu,"");
            AddScriptProperty("flat", flat, false);
			AddScriptProperty("cancel", cancel, false);
            AddScriptProperty("shortcut", shortcut, Shortcut.None);
            AddScriptProperty("icon", icon, "");
            AddScriptProperty("rightIcon", rightIcon, "");
            AddScriptProperty("hoverIcon", hoverIcon, "");
			AddScriptEvent("rightIconClick", onRightIconClick);
        }

        protected override void BeginRender(HtmlTextWriter writer)
        {
            base.BeginRender(writer);
            
            // The element opened here is closed by the final WriteEndTag in EndRender.
            if (!flat)
            {
                writer.WriteBeginButton();
            }
            else
            {
                writer.WriteBeginDiv();
            }
        }

        protected override void EndRender(HtmlTextWriter writer)
        {
			char accessKey = AccessKey;
			// A zero char means no access key.
			bool hasAccessKey = accessKey > '\0';

			bool hasIcon = !string.IsNullOrEmpty(icon) || !string.IsNullOrEmpty(iconSrc);
			// Auto width applies only when enabled in Settings, for a non-flat button with text
			// longer than two characters, an access key or an icon. It also needs no width already
			// set and a browser that is not standard.
			if (Settings.ButtonAutoWidth && !flat && text != null && (text.Length > 2 || hasAccessKey || hasIcon) && Style.Width == 0 && !context.Browser.IsStandard)
			{
				// Set before base.EndRender runs, so Style already holds the computed width by
				// then.
				Style.Width = CalcWidth(text, hasAccessKey, hasIcon);
			}
            
            base.EndRender(writer);

			if (hasIcon)
			{
				writer.WriteBeginTable();
				writer.WriteTableAttribute();
				writer.WriteBeginTr();

				writer.WriteBeginTd();
				// IconSrc takes precedence and is converted by the context; otherwise Icon is
				// resolved as a web resource URL.
				string src = string.IsNullOrEmpty(iconSrc) ? Page.GetWebResourceUrl(icon) : context.ConvertUrl(iconSrc);
				writer.WriteInlineImage(src, null);
				writer.WriteEndTag();

				writer.WriteBeginTd();
				// The text cell is kept from wrapping and opened with a padding style; it stays
				// open until the text is written.
				writer.WriteAttribute("nowrap", true);
				writer.WriteStyleAttribute("padding-top:2px");
			}

			if (flat)
			{
				writer.WriteBeginInlineTag("span");
			}

			writer.WriteText(text, accessKey);

			if (flat)
			{
				writer.WriteEndInlineTag();
			}

			if (hasIcon)
			{
				// Closes the text cell, the row and the table opened for the icon, in that order.
				writer.WriteEndTag();
				writer.WriteEndTag();
				writer.WriteEndTag();
			}

			// Closes the button or div begun in BeginRender.
			writer.WriteEndTag();
		}

		// Estimates pixel width: one unit per character, two for characters above 127, three more
		// for an access key, then width*6+16, plus 20 with an icon. Example: "Save" with an access
		// key gives 4+3=7 units, 7*6+16=58 pixels, or 78 with an icon.
		private static int CalcWidth(string text, bool hasAccessKey, bool hasIcon)
		{
			int width = 0;

			// "&nbsp;" counts as a single unit, not six characters.
			text = text.Replace("&nbsp;", " ");
			for (int i = 0; i < text.Length; ++i)
			{
				char c = text[i];
				width += c > 127 ? 2 : 1;
			}

			if (hasAccessKey)
			{
				width += 3;
			}

			int result = width * 6 + 16;
			if (hasIcon)
			{
				result += 20;
			}
			return result;
		}

		public string PopupMenu
        {
			get { return popupMenu; }
			set { popupMenu = value; }
        }

    	public string Text
    	{
    		get { return text; }
    		set {text = value; }
    	}

        public string IconSrc
        {
            get { return iconSrc; }
            set { iconSrc = value; }
        }

		public string Icon
		{
			get { return icon; }
			set { icon = value; }
		}

		public string RightIcon
		{
			get { return rightIcon; }
			set { rightIcon = value; }
		}

		public string OnRightIconClick
		{
			get { return onRightIconClick; }
			set { onRightIconClick = value; }
		}

		public string HoverIcon
		{
			get { return hoverIcon; }
			set { hoverIcon = value; }
		}

		public bool Flat
		{
			get { return flat; }
			set { flat = value; }
        }

		public bool Cancel
		{
			get { return cancel; }
			set { cancel = value; }
		}

        /// <summary>
        /// 获得或设置按钮动作的快捷方式。
        /// </summary>
        public Shortcut Shortcut
        {
            get { return shortcut; }
            set { shortcut = value; }
        }
    }

	[ChildType(new Type[]{}, TypeName="Action")]
	public class SpeedButton : Button
	{
		public SpeedButton()
		{
			// Set in the constructor, so a SpeedButton renders as a div with the SpeedButton class
			// unless Flat is changed later.
			Flat = true;
		}
	}

	public class OkButton: Button
	{
        public OkButton()
		{
			// Preset ID and kind; the text comes from Settings at construction.
			ID = "btnOk";
			buttonKind = ButtonKind.Ok;
            text = Settings.OkButtonText;
		}
	}

	public class CancelButton : Button
	{
        public CancelButton()
		{
			ID = "btnCancel";
			buttonKind = ButtonKind.Cancel;
            text = Settings.CancelButtonText;
			// Also sent to script as the cancel property by InitScript.
			Cancel = true;
		}
	}

	public class CloseButton : Button
	{
        public CloseButton()
		{
			ID = "btnClose";
			// Uses ButtonKind.Cancel with Cancel set, so it differs from CancelButton only in ID
			// and text.
			buttonKind = ButtonKind.Cancel;
            text = Settings.CloseButtonText;
			Cancel = true;
		}
	}

	[ChildType(new Type[]{typeof(Galbenia.Web.Script.Actions.Report)}, TypeName="Action")]
	public class PrintButton : Button
	{
		// Only the script type name differs; the CSS class and rendering come from Button.
		protected override string GetScriptTypeName()
		{
            return "PrintButton";
		}
	}
}
