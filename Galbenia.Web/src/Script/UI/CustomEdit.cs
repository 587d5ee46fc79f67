/*
 * Builds a family of server-side edit controls that render an HTML input element and pass their
 * settings to a client-side script object. CustomEdit holds the shared text, read-only, width and
 * handler settings and hands them to the script in InitScript. CustomInput opens an input tag, and
 * Input writes its type and value and then closes it. Each concrete class supplies the input type
 * and the script type name, and TextEdit and its subclasses add length limits, search settings and
 * a password mode. PasswordEdit can keep a shuffled character table in session state, so a
 * client-side soft keyboard can send character positions that ConvertPassword maps back to
 * characters.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace Galbenia.Web.Script.UI
{
    /// <summary>
    /// Subclasses extend rendering and InitScript by calling the base versions. The text, width and
    /// handler settings held here reach the client only through InitScript.
    /// </summary>
    public abstract class CustomEdit : Web.Script.UI.WebControl
    {

        /// <summary>
        /// Starts as Pixel and becomes Percent only when WidthWithUnit receives a string that does
        /// not parse as an integer. MemoEdit reads it to decide whether to send isPercentWidth.
        /// </summary>
        protected  Validation.CssLengthUnit widthUnit = Validation.CssLengthUnit.Pixel;

        protected override string GetCssClass()
        {
            return "Edit";
        }

        /// <summary>
        /// Adds readonly and spellcheck="false" after whatever the base control writes, so every
        /// edit derived from this class turns off browser spell checking.
        /// </summary>
        protected override void Render(HtmlTextWriter writer)
        {
            base.Render(writer);
            writer.WriteReadOnlyAttribute(ReadOnly);
            writer.WriteAttribute("spellcheck", "false");
        }
        public override void RegisterInitScript(HtmlTextWriter writer)
        {
            base.RegisterInitScript(writer);
        }
        protected override void InitScript()
        {
            base.InitScript();
            AddHelpInfoProperty();
            AddScriptProperty("text", Text);
            AddScriptProperty("nullDisplayText", nullDisplayText);
            AddScriptEvent("change", onChange);
            AddScriptEvent("textChanged", onTextChanged);
            AddScriptProperty("allowTags", allowTags, false);
            // A NotEmpty validator is registered for the bound field only when Required is set and
            // DataField names a field. Required without a DataField adds nothing here.
            if (required && !string.IsNullOrEmpty(DataField))
            {
                context.SetValidation(DataField, new Galbenia.Web.Validation.Validators.NotEmptyAttribute());
            }
            AddScriptEvent("focus", onFocus);
            AddScriptEvent("blur", onBlur);
        }
        /// <summary>
        /// Looks up help by the control's GUID. When there is no help manager, or no entry for this
        /// GUID, the helpInfo property is not added at all.
        /// </summary>
        protected virtual void AddHelpInfoProperty()
        {
            if (Settings.HelpManager == null)
                return;
            HelpInfo helpInfo = Settings.HelpManager.GetHelpInfo(GUID);
            if (helpInfo == null)
                return;
            AddScriptProperty("helpInfo", helpInfo.ToObject());
        }

        virtual public bool ReadOnly
        {
            get
            {
                return readOnly;
            }
            set
            {
                readOnly = value;
            }
        }
        private bool readOnly;

        public string Text
        {
            get
            {
                return text;
            }
            set
            {
                text = value;
            }
        }

        private string text;

        public int Width
        {
            get
            {
                return this.Style.Width;
            }
            set
            {
                // Widths under 22 throw before anything is stored. Accepted values go through
                // AdjustWidth first, so Width = 100 stores 96 in Style.Width, and reading Width
                // back then returns 96.
                if (value < 22)
                {
                    throw new Exception("编辑框的宽度至少要有 " + 22);
                }
                this.Style.Width = AdjustWidth(value);
            }
        }
        public string WidthWithUnit
        {
            get
            {
                return this.Style.WidthWithUnit;
            }
            set
            {
                int width = 0;
                // An integer string follows the same rule as Width: "120" passes the 22 check and
                // stores 120 - 4 = 116. Any other string, such as "50%", is stored unchanged and
                // switches widthUnit to Percent, so a failed parse never throws here.
                if (int.TryParse(value, out width))
                {
                    if (width < 22)
                    {
                        throw new Exception("编辑框的宽度至少要有 " + 22);
                    }
                    this.Style.Width = AdjustWidth(width);
                }
                else
                {
                    this.Style.WidthWithUnit = value;
                    widthUnit = Validation.CssLengthUnit.Percent;
                }
            }
        }
        /// <summary>
        /// Subtracts 4 from the requested width. FileEdit overrides this to keep the full width
        /// outside Safari.
        /// </summary>
        virtual protected int AdjustWidth(int width)
        {
            return width - 4;
        }

        public string NullDisplayText
        {
            get
            {
                return nullDisplayText;
            }
            set
            {
                nullDisplayText = value;
            }
        }
        private string nullDisplayText;

        public string OnChange
        {
            get
            {
                return onChange;
            }
            set
            {
                onChange = value;
            }
        }
        private string onChange;

        public string OnTextChanged
        {
            get
            {
                return onTextChanged;
            }
            set
            {
                onTextChanged = value;
            }
        }
        private string onTextChanged;
        public bool AllowTags
        {
            get
            {
                return allowTags;
            }
            set
            {
                allowTags = value;
            }
        }
        private bool allowTags;
        public bool Required
        {
            get
            {
                return required;
            }
            set
            {
                required = value;
            }
        }
        private bool required;

        public string OnFocus
        {
            get
            {
                return onFocus;
            }
            set
            {
                onFocus = value;
            }
        }
        private string onFocus;

        public string OnBlur
        {
            get
            {
                return onBlur;
            }
            set
            {
                onBlur = value;
            }
        }
        private string onBlur;
    }
    /// <summary>
    /// Opens an input element right after the base begin markup. Subclasses name the input type
    /// through GetInputTypeName, and Input writes it as the type attribute.
    /// </summary>
    public abstract class CustomInput : CustomEdit
    {
        protected abstract string GetInputTypeName();
        protected override void BeginRender(HtmlTextWriter writer)
        {
            base.BeginRender(writer);
            writer.WriteBeginInput();
        }
    }
    public abstract class Input : CustomInput
    {
        /// <summary>
        /// Writes the type and the current Text as the value attribute after the base attributes.
        /// Because EndRender then closes the element, a subclass that adds attributes in EndRender
        /// must write them before calling base.EndRender, as FileEdit does.
        /// </summary>
        protected override void Render(HtmlTextWriter writer)
        {
            base.Render(writer);
            writer.WriteTypeAttribute(GetInputTypeName());
            writer.WriteValueAttribute(Text);
        }
        protected override void EndRender(HtmlTextWriter writer)
        {
            base.EndRender(writer);
            writer.WriteEndTag();
        }
    }

    public class TextEdit : Input
    {
        private int maxLength;
        private int maxByteLength;
        private string onEnterPress;

        protected override string GetInputTypeName()
        {
            return "text";
        }

        protected override string GetScriptTypeName()
        {
            return "TextEdit";
        }

        protected override void InitScript()
        {
            base.InitScript();
            // maxLength and maxByteLength are sent only when positive; 0 or a negative value sends
            // nothing for that limit.
            if (maxLength > 0)
            {
                AddScriptProperty("maxLength", maxLength, 0);
            }
            if (maxByteLength > 0)
            {
                AddScriptProperty("maxByteLength", maxByteLength, 0);
            }
            // focusText and the enterPress handler are added after every CustomEdit property, so
            // they come last in the script setup of each TextEdit subclass that calls base first.
            AddScriptProperty("focusText", _focusText, false);
            AddScriptEvent("enterPress", onEnterPress);
        }

        public bool FocusText
        {
            get
            {
                return _focusText;
            }
            set
            {
                _focusText = value;
            }
        }
        private bool _focusText = false;

        public int MaxLength
        {
            get
            {
                return maxLength;
            }
            set
            {
                maxLength = value;
            }
        }

        public int MaxByteLength
        {
            get
            {
                return maxByteLength;
            }
            set
            {
                maxByteLength = value;
            }
        }
        public string OnEnterPress
        {
            get
            {
                return onEnterPress;
            }
            set
            {
                onEnterPress = value;
            }
        }
    }
    /// <summary>
    /// Adds a grid name, an interval and a web method name to TextEdit's script settings, plus
    /// search and selected handlers.
    /// </summary>
    public class SearchEdit : TextEdit
    {
        private string onSearch;
        private string onSelected;
        private string grid;
        private string webMethodName;

        protected override string GetScriptTypeName()
        {
            return "SearchEdit";
        }
        protected override void InitScript()
        {
            base.InitScript();
            AddScriptProperty("grid", grid);
            AddScriptProperty("interval", interval);
            AddScriptProperty("webMethodName", webMethodName);


            AddScriptEvent("search", onSearch);
            AddScriptEvent("selected", onSelected);
        }

        public string Grid
        {
            get
            {
                return grid;
            }
            set
            {
                grid = value;
            }
        }

        public string OnSearch
        {
            get
            {
                return onSearch;
            }
            set
            {
                onSearch = value;
            }
        }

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

        public string WebMethodName
        {
            get
            {
                return webMethodName;
            }
            set
            {
                webMethodName = value;
            }
        }

        /// <summary>
        /// Defaults to 500 and is sent as is; nothing here checks its range.
        /// </summary>
        private int interval = 500;
        public int Interval
        {
            get
            {
                return interval;
            }
            set
            {
                interval = value;
            }
        }
    }
    public class PasswordEdit : TextEdit
    {
        private bool allowSoftKeyboard=false;
        private bool showIcon=true;

        protected override string GetInputTypeName()
        {
            return "password";
        }
        /// <summary>
        /// Reads the soft-keyboard table from the current request's session. It throws
        /// ArgumentException when there is no HttpContext or request, and returns null while the
        /// session has no entry yet.
        /// </summary>
        internal  static string LastValue
        {
            get
            {
                System.Web.HttpContext currentContext = System.Web.HttpContext.Current;
                if (currentContext == null || currentContext.Request == null)
                {
                    throw new ArgumentException("缺少HttpContext.Current");
                }


                string key = GetSoftKeyboardSessionKey();

                if (currentContext.Session[key] == null)
                    return null;
                return currentContext.Session[key].ToString();
            }
        }
	
        internal static string GetSoftKeyboardSessionKey()
        {
           return "__SoftKeyboardData";
        }
        
        /// <summary>
        /// Rebuilds the typed characters from position codes by indexing into the session table
        /// that InitSoftKeyboard created. If that table is missing or empty, it throws
        /// ArgumentException instead of guessing.
        /// </summary>
        public static  string ConvertPassword(string location)
        {

            string datas=LastValue;
            if (string.IsNullOrEmpty(datas))
            {
                throw new ArgumentException("软键盘过期，请刷新界面重试");
            }

            char[] chars = datas.ToCharArray();

            // location is a dot-separated list of codes, each made of two or three comma-separated
            // parts. The first two parts combine as n1 * 10 + n2, and a third part of any content
            // marks uppercase. Example: "1,2.0,3,x" reads chars[12] as is, then chars[3]
            // uppercased.
            string[] sps = location.Split('.');
            StringBuilder sb = new StringBuilder();
            foreach (string s in sps)
            {
                string[] s2 = s.Split(',');
                bool upper = s2.Length == 3;
                // A non-numeric part makes Convert.ToInt32 throw, and a code with only one part
                // throws IndexOutOfRangeException at s2[1].
                int n1 = Convert.ToInt32(s2[0]);
                int n2 = Convert.ToInt32(s2[1]);
                int n = n1 * 10 + n2;
                char c = ' ';
                // An index outside the table, or a negative one, yields a space instead of
                // throwing. For example, "9,9" gives index 99, which is past the end of the table.
                if (n < chars.Length && n > -1)
                {
                    c = chars[n];
                }
                // Uppercasing changes only letters; digits and symbols come out the same.
                if (upper)
                {
                    sb.Append(c.ToString().ToUpper());
                }
                else
                {
                    sb.Append(c);
                }
            }
            return sb.ToString();

        }


        /// <summary>
        /// Creates the table at most once per session. If LastValue already holds a value, the
        /// existing layout is kept, so positions computed from it still map to the same characters.
        /// The table is shuffled digits, then shuffled letters, then shuffled symbols, so digits
        /// always sit at indexes 0–9 and lowercase letters at 10–35.
        /// </summary>
        internal static void InitSoftKeyboard(System.Web.SessionState.HttpSessionState session)
        {
            if (!string.IsNullOrEmpty(LastValue))
                return;
            string ns = GetRandoms("0123456789");
            string enWords = GetRandoms("abcdefghijklmnopqrstuvwxyz");
            string otherChars = GetRandoms(";:~`!@#$%^&*(){}[]-_+=\"\'|\\/?.<>,");
            session[GetSoftKeyboardSessionKey()] = String.Format("{0}{1}{2}",ns,enWords,otherChars);
        }


        /// <summary>
        /// Returns a random ordering of the input's characters by inserting each one at a random
        /// position. Example for "abc": 'a' goes into the empty list at 0, 'b' lands at index 0 or
        /// 1, and 'c' at 0, 1 or 2, giving one of the six orders. A repeated input character stays
        /// repeated.
        /// </summary>
        internal static string GetRandoms(string inputList)
        {
            List<string> listGenerated = new List<string>();
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                byte[] bytes = new byte[4];
                foreach (char ch in inputList)
                {
                    rng.GetBytes(bytes);
                    // A random 32-bit value modulo Count + 1 picks an insertion index from 0 up to
                    // the current count inclusive, so the first character always goes to index 0.
                    int size = (int)(BitConverter.ToUInt32(bytes, 0) % (uint)(listGenerated.Count + 1));
                    listGenerated.Insert(size, ch.ToString());
                }
            }
            return string.Join("", listGenerated.ToArray());

        }

        protected override string GetScriptTypeName()
        {
            return "PasswordEdit";
        }

        /// <summary>
        /// allowSoftKeyboard is always sent. Only when it is true does this create the session
        /// table and send it as keyboardData, together with showIcon.
        /// </summary>
        protected override void InitScript()
        {
            base.InitScript();
            AddScriptProperty("allowSoftKeyboard", allowSoftKeyboard);
            if (allowSoftKeyboard)
            {
                InitSoftKeyboard(context.Session);
                AddScriptProperty("keyboardData", LastValue);
                AddScriptProperty("showIcon", showIcon);
            }

        }

        public bool AllowSoftKeyboard
        {
            get
            {
                return allowSoftKeyboard;
            }
            set
            {
                allowSoftKeyboard = value;
            }
        }
        public bool ShowIcon
        {
            get
            {
                return showIcon;
            }
            set
            {
                showIcon = value;
            }
        }
    }
}
