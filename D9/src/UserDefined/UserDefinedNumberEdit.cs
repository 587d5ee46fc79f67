/*
 * Builds a NumberEdit element with the edit-control attributes, 17 digits of precision and 8
 * decimal places.
 */
using System.Xml.Linq;

namespace D9.UserDefined
{
    public class UserDefinedNumberEdit : EditControl
    {
        public UserDefinedNumberEdit()
        {}
        public override void CreatXElement()
        {
            base.CreatXElement();
            _controlXElement = XElement.Parse("<NumberEdit/>");
        }
        public override void CreatXElementAttribute()
        {
            base.CreatXElementAttribute();
            SetXAttribute("DecimalPrecision", 17);
            SetXAttribute("DecimalScale", 8);
        }
    }
}
