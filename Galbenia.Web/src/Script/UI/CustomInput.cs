/*
 * Defines more input-based edits built on CustomEdit and TextEdit: a hidden field, button edits,
 * and number, date, color, time, spin and file edits. Each class names its script type and
 * sometimes its CSS class, then adds its own settings in InitScript. Values such as
 * decimal.MinValue or DateTime.MaxValue serve as unset markers, so the matching script properties
 * are left out. Some conversion happens at assignment: DateEdit turns keywords and strings into
 * dates, and ColorEdit turns color names into hex codes. NumberEdit derives precision from the
 * maximum while building the script. HiddenField bypasses the inherited rendering and script setup
 * and writes only a few attributes and properties.
 */
using System;
using System.Web.UI;

namespace Galbenia.Web.Script.UI
{
    public class HiddenField : Input
    {
        /// <summary>
        /// Kept apart from Text: Text becomes the value attribute, while this object is only sent
        /// to the script as value.
        /// </summary>
        private object value;
             
        public HiddenField()
        {
            supportsLayout = false;
        }
        /// <summary>
        /// Does not call base.Render, so only id, type and value are written. The readonly and
        /// spellcheck attributes from CustomEdit.Render, and anything its base writes, are skipped.
        /// </summary>
        protected override void Render(HtmlTextWriter writer)
        {
            writer.WriteIdAttribute(ClientID);
            writer.WriteTypeAttribute(GetInputTypeName());
            writer.WriteValueAttribute(Text);
        }

        protected override String GetInputTypeName()
        {
            return "hidden";
        }
        protected override String GetScriptTypeName()
        {
            return "HiddenField";
        }
        /// <summary>
        /// Replaces the inherited script setup entirely without calling base.InitScript. Only these
        /// six properties reach the script, with no handlers, helpInfo or Required validation.
        /// </summary>
        protected override void InitScript()
        {
            AddScriptProperty("tag", this.Tag);
            AddScriptProperty("dataField", DataField);
            AddScriptProperty("reportField", ReportField);
            AddScriptProperty("reportVisible", ReportVisible, true);
            AddScriptProperty("text", Text);
            AddScriptProperty("value", value);
        }
        public object Value
        {
            get
            {
                return value;
            }
            set
            {
                this.value = value;
            }
        }
    }

    /// <summary>
    /// 按钮编辑框基类
    /// </summary>
    public class ButtonEditBase : TextEdit
    {
        /// <summary>
        /// Only changes the CSS class. DateEdit derives from this class, ColorEdit derives from it
        /// but switches the class back, and TimeEdit returns the same class name on its own.
        /// </summary>
        protected override string GetCssClass()
        {
            return "ButtonEdit";
        }
    }


    public class ButtonEdit : ButtonEditBase
    {
        private bool buttonVisible=true;
        private string onButtonClick;
        private string onDblClick;

        protected override string GetScriptTypeName()
        {
            return "ButtonEdit";
        }
        /// <summary>
        /// buttonVisible, buttonClick and dblClick are added after every TextEdit setting.
        /// </summary>
        protected override void InitScript()
        {
            base.InitScript();
            AddScriptProperty("buttonVisible", buttonVisible, true);
            AddScriptEvent("buttonClick", onButtonClick);
            AddScriptEvent("dblClick", onDblClick);
        }

        public string OnButtonClick
        {
            get
            {
                return onButtonClick;
            }
            set
            {
                onButtonClick = value;
            }
        }

        public string OnDblClick
        {
            get
            {
                return onDblClick;
            }
            set
            {
                onDblClick = value;
            }
        }
        public bool ButtonVisible
        {
            get
            {
                return buttonVisible;
            }
            set
            {
                buttonVisible = value;
            }
        }
    } 

    public class NumberEdit : TextEdit
    {
        private NumberType numberType;

        /// <summary>
        /// decimal.MinValue marks "no value", and InitScript sends value only when it differs.
        /// </summary>
        private decimal value = decimal.MinValue;
        private int decimalDigits;
        private int decimalPrecision;
        /// <summary>
        /// -1 makes DecimalScale fall back to Settings.DecimalScale. Any value of 0 or more,
        /// including 0, is used as is.
        /// </summary>
        private int decimalScale = -1;
        /// <summary>
        /// Both bounds start at decimal.MinValue to mean unset, and each is sent only after being
        /// given another value.
        /// </summary>
        private decimal minValue = decimal.MinValue;
        private decimal maxValue = decimal.MinValue;
        private string replaceText;
        /// <summary>
        /// Starts from the global Settings.NumberEditDefaultShowCalculator, the same value passed
        /// as the third argument when it is sent.
        /// </summary>
        private bool showCalculator = Settings.NumberEditDefaultShowCalculator;
        protected override string GetScriptTypeName()
        {
            return "NumberEdit";
        }
        protected override void InitScript()
        {
            base.InitScript();
            AddScriptProperty("numberType", (int)numberType, (int)NumberType.Float);
            AddScriptProperty("decimalDigits", decimalDigits, 0);
            AddScriptProperty("replaceText", replaceText);
            if (value != decimal.MinValue)
            {
                AddScriptProperty("value", value);
            }
            // For a PositiveInt with a maximum, precision comes from the digit count of the
            // rounded maximum, and scale is forced to 0, overwriting the stored fields. Example:
            // MaxValue 999.6 rounds to 1000, whose text has 4 characters, so DecimalPrecision
            // becomes 4.
            if (maxValue != decimal.MinValue && numberType == NumberType.PositiveInt)
            {
                maxValue = Math.Round(maxValue);
                this.DecimalPrecision = maxValue.ToString().Length;
                this.DecimalScale = 0;
            }
            // Reads through the property getters, so Settings fallbacks apply. decimalPrecision is
            // sent whenever the field or Settings.DecimalPrecision is positive.
            int decimalPrecision = this.DecimalPrecision;
            if (decimalPrecision > 0)
            {
                AddScriptProperty("decimalPrecision", decimalPrecision, 0);
                int decimalScale = this.DecimalScale;
                // A scale of 0 is not sent, which covers the PositiveInt case above. Example:
                // precision 10 with scale 2 sends both, while precision 2 with scale 3 throws
                // InvalidOperationException while building the script.
                if (decimalScale > 0)
                {
                    if (decimalPrecision < decimalScale)
                    { throw new InvalidOperationException("DecimalPrecision 应大于 DecimalScale"); }
                    AddScriptProperty("decimalScale", decimalScale, 0);
                }
            }
            if (minValue != decimal.MinValue)
            {
                AddScriptProperty("minValue", minValue);
            }
            if (maxValue != decimal.MinValue)
            {
                AddScriptProperty("maxValue", maxValue);
            }
            AddScriptProperty("showCalculator",showCalculator,Settings.NumberEditDefaultShowCalculator);
        }

        public NumberType NumberType
        {
            get
            {
                return numberType;
            }
            set
            {
                numberType = value;
            }
        }

        public decimal Value
        {
            get
            {
                return value;
            }
            set
            {
                this.value = value;
            }
        }
        public int DecimalDigits
        {
            get
            {
                return decimalDigits;
            }
            set
            {
                decimalDigits = value;
            }
        }
        public int DecimalPrecision
        {
            get
            {
                // A field value of 0 or below falls back to Settings.DecimalPrecision, so the
                // getter can return a different number than was assigned.
                return decimalPrecision > 0 ? decimalPrecision : Settings.DecimalPrecision;
            }
            set
            {
                decimalPrecision = value;
            }
        }
        /// <summary>
        /// 数值精度小数位数，-1表示使用Settings.DecimalScale
        /// </summary>
        public int DecimalScale
        {
            get
            {
                return decimalScale >= 0 ? decimalScale : Settings.DecimalScale;
            }
            set
            {
                decimalScale = value;
            }
        }

        public decimal MinValue
        {
            get
            {
                return minValue;
            }
            set
            {
                minValue = value;
            }
        }
        public decimal MaxValue
        {
            get
            {
                return maxValue;
            }
            set
            {
                maxValue = value;
            }
        }

        /// <summary>
        /// 获取或设置此属性是否显示计算器按钮
        /// </summary>
        public bool ShowCalculator
        {
            get
            {
                return showCalculator;
            }
            set
            {
                showCalculator = value;
            }
        }

        public string ReplaceText
        {
            get
            {
                return replaceText;
            }
            set
            {
                replaceText = value;
            }
        }
    }

    public class DateEdit : ButtonEditBase
    {
        /// <summary>
        /// DateTime.MaxValue serves as the unset marker and is checked in InitScript before value
        /// is sent.
        /// </summary>
        private DateTime value = DateTime.MaxValue;
        private ValueType valueType = ValueType.Default;
        /// <summary>
        /// Typed as object and passed to the script as stored, with no conversion, unlike
        /// DefaultValue.
        /// </summary>
        private object minValue;
        private object maxValue;

        protected override string GetScriptTypeName()
        {
            return "DateEdit";
        }
        protected override void InitScript()
        {
            base.InitScript();
            AddScriptProperty("valueType", valueType, Galbenia.Web.Script.UI.ValueType.Default);
            if (value != DateTime.MaxValue)
            {
                AddScriptProperty("value", value);
            }
            // Already a DateTime or null, because the DefaultValue setter normalizes it.
            AddScriptProperty("defaultValue", defaultValue);
            AddScriptProperty("minValue", minValue);
            AddScriptProperty("maxValue", maxValue);
        }

        public ValueType ValueType
        {
            get
            {
                return valueType;
            }
            set
            {
                valueType = value;
            }
        }

        public DateTime Value
        {
            get
            {
                return value;
            }
            set
            {
                this.value = value;
            }
        }

        public object MinValue
        {
            get
            {
                return minValue;
            }
            set
            {
                minValue = value;
            }
        }
        public object MaxValue
        {
            get
            {
                return maxValue;
            }
            set
            {

                maxValue = value;
            }
        }
        private object defaultValue;
        public object DefaultValue
        {
            get
            {
                return defaultValue;
            }
            set
            {
                // Normalizes the assigned value to a DateTime or null when it is assigned. The
                // keywords MinValue, MaxValue, Today and Now match case-sensitively, and Today and
                // Now are fixed to the clock at assignment, not at render. Any other string goes
                // to DateTime.Parse, which throws on text it cannot read.
                object dv = null;
                if (value != null)
                {
                    Type type = value.GetType();
                    if (type == typeof(string))
                    {
                        string str = (string)value;
                        if (str == "MinValue")
                        {
                            // MinValue maps to January 1 of DateUtils.DateYearMinValue, not to
                            // DateTime.MinValue.
                            dv = new DateTime(Galbenia.Common.DateUtils.DateYearMinValue, 1, 1);
                        }
                        else if (str == "MaxValue")
                        {
                            dv = DateTime.MaxValue;
                        }
                        else if (str == "Today")
                        {
                            dv = DateTime.Today;
                        }
                        else if (str == "Now")
                        {
                            dv = DateTime.Now;
                        }
                        else
                        {
                            dv = DateTime.Parse(str);
                        }
                    }
                    else if (type == typeof(DateTime))
                    {
                        dv = (DateTime)value;
                    }
                    else
                    {
                        // Types other than string and DateTime throw ArgumentException; null
                        // clears the default.
                        throw new ArgumentException("不支持的类型 " + type.Name, "value");
                    }
                }
                defaultValue = dv;
            }
        }
    }

    public class ColorEdit : ButtonEditBase
    {
        private bool closeColorBox = true;
        private string value = string.Empty;
        private object defaultValue;

        /// <summary>
        /// Overrides ButtonEditBase's class back to Edit.
        /// </summary>
        protected override string GetCssClass()
        {
            return "Edit";
        }
        protected override string GetScriptTypeName()
        {
            return "ColorEdit";
        }
        protected override void InitScript()
        {
            base.InitScript();
            AddScriptProperty("closeColorBox", closeColorBox, true);
            AddScriptProperty("value", value);
            AddScriptProperty("defaultValue", defaultValue);
        }

        public bool CloseColorBox
        {
            get
            {
                return closeColorBox;
            }
            set
            {
                closeColorBox = value;
            }
        }
        public string Value
        {
            get
            {
                return value;
            }
            set
            {
                this.value = value;
                // Maps the assigned text without lowercasing it: "red" becomes "#FF0000", but
                // "Red" is stored exactly as given.
                this.value = ColorNameToColorCode(this.value);
            }
        }
        public object DefaultValue
        {
            get
            {
                return defaultValue;
            }
            set
            {
                object dv = null;
                if (value != null)
                {
                    Type type = value.GetType();
                    if (type == typeof(string))
                    {
                        string str = (string)value;
                        // DefaultValue lowercases before mapping, so "Red" also becomes "#FF0000".
                        // Other text passes through lowercased, so "#ABCDEF" becomes "#abcdef".
                        str = str.ToLower();
                        dv = ColorNameToColorCode(str);
                    }
                    else
                    {
                        throw new ArgumentException("不支持的类型 " + type.Name, "value");
                    }
                }
                defaultValue = dv;
            }
        }

        /// <summary>
        /// Maps a fixed set of twelve CSS color names to uppercase hex codes. Any other string,
        /// including null, is returned unchanged through the default branch.
        /// </summary>
        private string ColorNameToColorCode(string str)
        {
            string colorCode = null;
            switch (str)
            {
                case "red":
                    colorCode = "#FF0000";
                    break;
                case "blue":
                    colorCode = "#0000FF";
                    break;
                case "black":
                    colorCode = "#000000";
                    break;
                case "gray":
                    colorCode = "#808080";
                    break;
                case "white":
                    colorCode = "#FFFFFF";
                    break;
                case "aliceblue":
                    colorCode = "#F0F8FF";
                    break;
                case "antiquewhite":
                    colorCode = "#FAEBD7";
                    break;
                case "crimson":
                    colorCode = "#DC143C";
                    break;
                case "lightcyan":
                    colorCode = "#E0FFFF";
                    break;
                case "whitesmoke":
                    colorCode = "#F5F5F5";
                    break;
                case "pink":
                    colorCode = "#FFC0CB";
                    break;
                case "lightgrey":
                    colorCode = "#D3D3D3";
                    break;
                default:
                    colorCode = str;
                    break;
            }
            return colorCode;
        }
    }

    public class DateLimitEdit : DateEdit
    {
        /// <summary>
        /// A string passed unchanged to the script as dateEdit after every DateEdit setting.
        /// </summary>
        private string dateEdit;
        protected override string GetScriptTypeName()
        {
            return "DateLimitEdit";
        }
        protected override void InitScript()
        {
            base.InitScript();
            AddScriptProperty("dateEdit", dateEdit);
        }

        public string DateEdit
        {
            get
            {
                return dateEdit;
            }
            set
            {
                dateEdit = value;
            }
        }
    }

    public class MonthEdit : DateEdit
    {
        private MonthEditKind editKind = MonthEditKind.YearMonth;

        protected override string GetScriptTypeName()
        {
            return "MonthEdit";
        }
        protected override void InitScript()
        {
            // editKind is registered before the DateEdit and CustomEdit settings, unlike
            // subclasses that call base.InitScript first.
            AddScriptProperty("editKind", editKind);
            base.InitScript();
        }

        public MonthEditKind EditKind
        {
            get
            {
                return editKind;
            }
            set
            {
                editKind = value;
            }
        }

       
    }

    public class DateTimeEdit : DateEdit
    {
        private DateEditKind editKind = DateEditKind.Normal;
        /// <summary>
        /// This class keeps its own value field and a Value property that hides DateEdit's.
        /// Assignments through a DateTimeEdit reference land here, and this value is added after
        /// the base settings whenever it is not DateTime.MaxValue.
        /// </summary>
        private DateTime value = DateTime.MaxValue;
        private bool showSecond=true;

        protected override string GetScriptTypeName()
        {
            return "DateTimeEdit";
        }
        protected override void InitScript()
        {
            base.InitScript();

            if (value != DateTime.MaxValue)
            {
                AddScriptProperty("value", value);
            }
            AddScriptProperty("editKind", editKind, DateEditKind.Normal);

            // showSecond defaults to true, the same value passed as the third argument.
            AddScriptProperty("showSecond", showSecond, true);
        }
        public DateTime Value
        {
            get
            {
                return value;
            }
            set
            {
                this.value = value;
            }
        }
        public DateEditKind EditKind
        {
            get
            {
                return editKind;
            }
            set
            {
                editKind = value;
            }
        }

        public bool ShowSecond
        {
            get
            {
                return showSecond;
            }
            set
            {
                showSecond = value;
            }
        }
    }

    public class TimeEdit : TextEdit
    {

        private TimeEditKind editKind = TimeEditKind.Normal;
        protected override string GetScriptTypeName()
        {
            return "TimeEdit";
        }
        /// <summary>
        /// Derives from TextEdit directly but uses the ButtonEdit CSS class.
        /// </summary>
        protected override string GetCssClass()
        {
            return "ButtonEdit";
        }

        protected override void InitScript()
        {
            // As in MonthEdit, editKind is added before every inherited property.
            AddScriptProperty("editKind", editKind, TimeEditKind.Normal);
            base.InitScript();
        }
        public TimeEditKind EditKind
        {
            get
            {
                return editKind;
            }
            set
            {
                editKind = value;
            }
        }
    }

    public class SpinEdit : TextEdit
    {

        /// <summary>
        /// All four use decimal.MinValue to mean unset, and InitScript sends each one only after it
        /// was given another value.
        /// </summary>
        private decimal minValue = decimal.MinValue;
        private decimal maxValue = decimal.MinValue;
        private decimal increment = decimal.MinValue;
        private decimal value = decimal.MinValue;

        protected override string GetScriptTypeName()
        {
            return "SpinEdit";
        }
        protected override void InitScript()
        {
            base.InitScript();
            if (minValue != decimal.MinValue)
            {
                AddScriptProperty("minValue", minValue);
            }
            if (maxValue != decimal.MinValue)
            {
                AddScriptProperty("maxValue", maxValue);
            }
            if (increment != decimal.MinValue)
            {
                AddScriptProperty("increment", increment);
            }
            if (value != decimal.MinValue)
            {
                AddScriptProperty("value", value);
            }
        }
        public decimal MinValue
        {
            get
            {
                return minValue;
            }
            set
            {
                minValue = value;
            }
        }
        public decimal MaxValue
        {
            get
            {
                return maxValue;
            }
            set
            {
                maxValue = value;
            }
        }
        public decimal Increment
        {
            get
            {
                return increment;
            }
            set
            {
                increment = value;
            }
        }
        public decimal Value
        {
            get
            {
                return value;
            }
            set
            {
                this.value = value;
            }
        }
    }

    public class FileEdit : Input
    {
        private string _accept;

        protected override string GetInputTypeName()
        {
            return "file";
        }

        protected override string GetCssClass()
        {
            return "Edit FileEdit";
        } 
        protected override string GetScriptTypeName()
        {
            return "FileEdit";
        }
        protected override int AdjustWidth(int width)
        {
            // Keeps the full width except in Safari, where the base rule subtracts 4: Width = 200
            // stores 200 elsewhere and 196 in Safari. Because it reads context.Browser, setting
            // Width needs the request context to be available.
            if (!context.Browser.IsSafari)
            {
                return width;
            }
            return base.AdjustWidth(width);
        }
        protected override void EndRender(HtmlTextWriter writer)
        {
            // The name attribute uses the server ID rather than ClientID. name, contenteditable
            // and accept are written before base.EndRender, because Input.EndRender closes the
            // element.
            writer.WriteNameAttribute(ID);
            writer.WriteAttribute("contenteditable", "false");
            writer.WriteAttribute("accept", Accept);
            base.EndRender(writer);
        }

        public string Accept
        {
            get
            {
                return _accept;
            }
            set
            {
                _accept = value;
            }
        }
    }
}
