/*
 * Renders one radio input per row, all named after the grid's ID, so the browser treats them as
 * one group. A non-null field value sets checked through Convert.ToBoolean.
 */
using System;

namespace Galbenia.Web.Script.Content
{
	public class RadioButtonColumn : CustomColumn
	{
		protected override void DoRender(HtmlTextWriter writer)
		{
			writer.WriteBeginInput();
			writer.WriteTypeAttribute("radio");
			writer.WriteClassAttribute("RadioButton");
			writer.WriteNameAttribute(this.gridView.ID);

			object value = this.GetRowDataValue();
			if (value != null)
			{
				writer.WriteCheckedAttribute(Convert.ToBoolean(value));
			}
			writer.WriteEndTag();
		}
	}
}
