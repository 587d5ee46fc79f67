/*
 * Builds a DropDownEdit element with a String value type and ListItems taken from the record's
 * ※-separated DropDownItems, with each item used as both value and text. It hides the base
 * ControlToXElement with a copy of the build sequence that adds ListItems before the hook runs.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace D9.UserDefined
{
    public class UserDefinedDropDownEdit : EditControl
    {
        public UserDefinedDropDownEdit()
        {}
        public override void CreatXElement()
        {
            base.CreatXElement();
            _controlXElement = XElement.Parse("<DropDownEdit/>");
        }
        /// <summary>
        /// 控件转为XElement
        /// </summary>
        /// <param name="userParam">用户自定义参数</param>
        /// <returns></returns>
        public XElement ControlToXElement(UserDefinedModel userParam)
        {
            // Hides rather than overrides the base method, so it runs only through a
            // UserDefinedDropDownEdit reference, as CreateEditControl uses.
            _userParam = userParam;
            _controlAttributes = new Dictionary<string, object>();
            CreatXElement();
            if (_controlXElement == null)
            {
                throw new Exception("控件" + userParam.DefinedName + "(" + userParam.DisplayName + ")未创建控件标签。");
            }
            CreatXElementAttribute();
            // Only reached with non-empty DropDownItems, so the split gives at least one item.
            String[] dropDownItems = userParam.DropDownItems.Split('※');
            String items = "";
            foreach (var i in dropDownItems)
            {
                items += i + "=" + i + ",";
            }
            // Removes the trailing comma. Example: X※Y becomes X=X,Y=Y.
            items = items.Remove(items.Length - 1, 1);
            SetXAttribute("ListItems", items);
            SpecialDealXElement?.Invoke();
            foreach (var node in _controlAttributes)
            {
                _controlXElement.SetAttributeValue(node.Key, node.Value);
            }
            return _controlXElement;
        }
        public override void CreatXElementAttribute()
        {
            base.CreatXElementAttribute();
            SetXAttribute("ValueType", "String");
        }
    }
}
