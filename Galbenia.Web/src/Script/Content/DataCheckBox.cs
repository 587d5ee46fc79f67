/*
 * Renders a checkbox input named after the data field of the current row; it is checked when that
 * field's value converts to true.
 */
using Galbenia.Web.Ajax.Serialization;

namespace Galbenia.Web.Script.Content {
    /// <summary>
    /// 当前行 DataField 的复选框（值为真时选中），名称为 DataField。
    /// </summary>
    public class DataCheckBox : ContentTag {
        protected override void DoRender(HtmlTextWriter writer) {
            // Without a field name there is nothing to read and nothing to name the input after,
            // so rendering stops.
            if (string.IsNullOrEmpty(DataField)) {
                throw new MissingAttributeException("DataField");
            }
            object value = this.GetRowDataValue();
            // Null and DBNull leave the box unchecked; any other value goes through
            // ObjectConverter, so it must be convertible to bool.
            bool isChecked = value != null && !(value is System.DBNull)
                && (bool)ObjectConverter.ConvertObjectToType(value, typeof(bool), null, DataField);
            writer.WriteBeginInput();
            writer.WriteAttribute("type", "checkbox");
            writer.WriteNameAttribute(DataField);
            writer.WriteClassAttribute(CssClass);
            if (isChecked) {
                writer.WriteAttribute("checked", "checked");
            }
            writer.WriteEndInlineTag();
        }
    }
}
