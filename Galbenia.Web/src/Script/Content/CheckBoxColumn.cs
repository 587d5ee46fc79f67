/*
 * Renders one grid cell as a checkbox input. The checked state comes from the row's bound value,
 * and the disabled state can come from a fixed ReadOnly flag or from another field of each row.
 */
namespace Galbenia.Web.Script.Content
{
    using System;
    using Galbenia.Web.Ajax;

    public class CheckBoxColumn : CustomColumn
    {
        private bool readOnly;
        private string readOnlyField;

        protected override void DoRender(HtmlTextWriter writer)
        {
            writer.WriteBeginInput();
            writer.WriteTypeAttribute("checkbox");
            writer.WriteClassAttribute("CheckBox");

            if (!string.IsNullOrEmpty(readOnlyField))
            {
                // The row value is unboxed straight to bool, so ReadOnlyField must name a field
                // holding a boolean. The result is also stored in readOnly, so it remains as the
                // ReadOnly value after this row.
                this.readOnly = (bool)GetRowDataValue(readOnlyField);
            }

            if (this.readOnly)
            {
                writer.WriteEnabledAttribute(false);
            }

            object value = GetRowDataValue();
            // A null value omits the checked attribute, so the box shows unchecked. Other values
            // go through Convert.ToBoolean: for example, the string "true" or a non-zero number
            // gives a checked box.
            if (value != null)
            {
                writer.WriteCheckedAttribute(Convert.ToBoolean(value));
            }
            
            writer.WriteEndTag();
        }

        /// <summary>
        /// Replaces the base default of no alignment, so checkbox cells are centred unless
        /// TextAlign is assigned.
        /// </summary>
        protected override string GetDefaultTextAlign()
        {
            return "center";
        }

        public bool ReadOnly
        {
            get { return readOnly; }
            set { readOnly = value; }
        }

        public string ReadOnlyField
        {
            get { return readOnlyField; }
            set { readOnlyField = value; }
        }
    }
}
