/*
 * Renders a multi-line textarea edit that shares CustomEdit's settings and writes its text as
 * element content rather than a value attribute. It also tells its script about length limits and
 * percentage widths.
 */
using System.Web.UI;
namespace Galbenia.Web.Script.UI
{
	public class MemoEdit:CustomEdit
    {
        private  int rows;
        private int maxLength;
        private int maxByteLength;

        public MemoEdit()
        {
            // The default height "120" is set through HeightWithUnit, and the Height property
            // replaces it.
            this.Style.HeightWithUnit = "120";
        }
        protected override string GetCssClass()
        {
            return "TextArea";
        }

        protected override string GetScriptTypeName()
        {
            return "MemoEdit";
        }

        protected override void InitScript()
        {
            base.InitScript();
            // widthUnit becomes Percent only after WidthWithUnit received a non-integer string, so
            // isPercentWidth is sent only in that case.
            if (widthUnit == Galbenia.Web.Validation.CssLengthUnit.Percent)
            {
                AddScriptProperty("isPercentWidth", true);
            }
            // As in TextEdit, each limit is sent only when positive.
            if (maxLength > 0)
            {
                AddScriptProperty("maxLength", maxLength, 0);
            }
            if (maxByteLength > 0)
            {
                AddScriptProperty("maxByteLength", maxByteLength, 0);
            }
        }
        protected override void BeginRender(HtmlTextWriter writer)
        {
            base.BeginRender(writer);
            writer.WriteBeginTextArea();
        }
        protected override void EndRender(HtmlTextWriter writer)
        {
            base.EndRender(writer);

            // rows is written only when positive.
            if (rows > 0)
            {
                writer.WriteAttribute("rows", rows);
            }

            // Appends the control's body text to Text itself before writing it, so after rendering
            // Text includes the body content.
            Text += GetBodyText(writer.Indenting);

            if (!string.IsNullOrEmpty(Text))
            {
                writer.WriteText(Text);
            }
            writer.WriteEndTag();
        }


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

        public int Rows
        {
            get
            {
                return rows;
            }
            set
            {
                rows = value;
            }
        }

        public string Height
        {
            get
            {
                return this.Style.HeightWithUnit;
            }
            set
            {
                this.Style.HeightWithUnit = value;
            }
        }
    }
}
