/*
 * Builds a TextEdit element on top of the edit-control attributes, limited to 500 bytes of input.
 */
using System.Xml.Linq;

namespace D9.UserDefined
{
    public class UserDefinedTextEdit : EditControl
    {
        public UserDefinedTextEdit()
        {}
        public override void CreatXElement()
        {
            base.CreatXElement();
            _controlXElement = XElement.Parse("<TextEdit/>");
        }
        public override void CreatXElementAttribute()
        {
            base.CreatXElementAttribute();
            SetXAttribute("MaxByteLength", 500);
        }
    }
}
