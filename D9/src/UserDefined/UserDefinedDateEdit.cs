/*
 * Builds a DateEdit element on top of the edit-control attributes and declares its value type as
 * String.
 */
using System;
using System.Xml.Linq;

namespace D9.UserDefined
{
    public class UserDefinedDateEdit : EditControl
    {
        public UserDefinedDateEdit()
        {}
        public override void CreatXElement()
        {
            base.CreatXElement();
            _controlXElement = XElement.Parse("<DateEdit/>");
        }
        public override void CreatXElementAttribute()
        {
            base.CreatXElementAttribute();
            SetXAttribute("ValueType", "String");
        }
    }
}
