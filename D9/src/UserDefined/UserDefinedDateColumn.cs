/*
 * Builds a DateColumn element whose value type is String. Like the other column builders, it sets
 * AllowConfig false for hidden fields, overriding any true set by ColumnControl.
 */
using System;
using System.Xml.Linq;

namespace D9.UserDefined
{
    public class UserDefinedDateColumn : ColumnControl
    {
        public UserDefinedDateColumn(){}

        public override void CreatXElement()
        {
            base.CreatXElement();
            _controlXElement = XElement.Parse("<DateColumn/>");
        }
        public override void CreatXElementAttribute()
        {
            base.CreatXElementAttribute();
            SetXAttribute("ValueType", "String");
            if (!_userParam.IsShow)
            {
                SetXAttribute("AllowConfig", "false");
            }
        }

    }
}
