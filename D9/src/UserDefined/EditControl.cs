/*
 * Base for form edit controls: adds a Label made of the display name plus a full-width colon, a
 * required-label CSS class when the field is required, and the BillDefinedControl tag.
 */
namespace D9.UserDefined
{
    public class EditControl : D9Control
    {
        public EditControl()
        {}
        
        public override void CreatXElement()
        {
            base.CreatXElement();
        }
        public override void CreatXElementAttribute()
        {
            base.CreatXElementAttribute();
            SetXAttribute("Label", _userParam.DisplayName + "：");
            if (_userParam.IsRequired)
            {
                SetXAttribute("LabelCssClass", "RequiredLabelStyle");
            }
            SetXAttribute("Tag", "BillDefinedControl");
        }

    }
}
