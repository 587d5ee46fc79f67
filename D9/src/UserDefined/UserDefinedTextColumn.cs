/*
 * Builds a TextColumn element limited to 500 bytes. For hidden fields it sets AllowConfig false,
 * overriding any true set by ColumnControl.
 */
using System.Xml.Linq;
namespace D9.UserDefined
{
    public class UserDefinedTextColumn : ColumnControl
    {
        public UserDefinedTextColumn()
        { }
        public override void CreatXElement()
        {
            base.CreatXElement();
            _controlXElement = XElement.Parse("<TextColumn/>");
        }
        public override void CreatXElementAttribute()
        {
            base.CreatXElementAttribute();
            SetXAttribute("MaxByteLength", 500);
            if (!_userParam.IsShow)
            {
                SetXAttribute("AllowConfig", "false");
            }
        }
    }
}
