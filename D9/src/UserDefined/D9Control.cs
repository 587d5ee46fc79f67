/*
 * Base for the control builders. ControlToXElement runs a fixed sequence: a subclass creates the
 * element, the class chain collects attributes into a dictionary, an optional hook runs, and every
 * collected attribute is then written onto the element. Subclasses override CreatXElement to set
 * _controlXElement and CreatXElementAttribute to add attributes. They call base first so that
 * their own values can overwrite the base ones.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace D9.UserDefined
{
    /// <summary>
    /// D9控件生成基类
    /// </summary>
    public class D9Control
    {
        public UserDefinedModel _userParam;
        public XElement _controlXElement;
        /// <summary>
        /// Reset on each ControlToXElement call. It holds the last value set for each attribute
        /// name until the final write.
        /// </summary>
        public Dictionary<string, object> _controlAttributes;

        public D9Control()
        {

        }
        /// <summary>
        /// 控件转为XElement
        /// </summary>
        /// <param name="userParam">用户自定义的字段数据</param>
        /// <param name="displayField">对正常的显示字段显示替换</param>
        /// <returns></returns>
        public XElement ControlToXElement(UserDefinedModel userParam, string displayField = "")
        {
            // The record and a fresh attribute dictionary must be in place before the overridable
            // steps run, since those steps read both.
            _userParam = userParam;
            _controlAttributes = new Dictionary<string, object>();
            CreatXElement();
            // A subclass that does not assign the element in CreatXElement stops the build here
            // with an exception naming the field.
            if (_controlXElement == null)
            {
                throw new Exception("控件" + userParam.DefinedName + "(" + userParam.DisplayName + ")未创建控件标签。");
            }
            CreatXElementAttribute();
            // The hook runs after all attributes are collected, so values it sets through
            // SetXAttribute win over those of the subclasses.
            SpecialDealXElement?.Invoke();
            foreach (var node in _controlAttributes)
            {
                // XElement.SetAttributeValue replaces an existing attribute of the same name and
                // removes it when the value is null.
                _controlXElement.SetAttributeValue(node.Key, node.Value);
            }
            return _controlXElement;
        }
        /// <summary>
        /// Element创建
        /// </summary>
        public virtual void CreatXElement()
        { }
        /// <summary>
        /// 创建full xmlns:d9="clr-namespace:D9.Controls;assembly=D9.Controls">标签下控件标签的属性集
        /// </summary>
        public virtual void CreatXElementAttribute()
        {
            // A null field name is written as an empty DataField.
            SetXAttribute("DataField", _userParam.DefinedDataField == null ? "" : _userParam.DefinedDataField);
            if (!_userParam.IsShow)
            {
                SetXAttribute("Visible", "false");
            }
        }
        /// <summary>
        /// 设置或更改Attribute
        /// </summary>
        /// <param name="xAttributeName"></param>
        /// <param name="xAttributeValue"></param>
        public void SetXAttribute(string xAttributeName, object xAttributeValue)
        {
            if (string.IsNullOrEmpty(xAttributeName))
            {
                return;
            }
            // A later call with the same name overwrites the earlier value, which is how a
            // subclass overrides a value set by its base.
            if (_controlAttributes.ContainsKey(xAttributeName))
            {
                _controlAttributes[xAttributeName] = xAttributeValue;
            }
            else
            {
                _controlAttributes.Add(xAttributeName, xAttributeValue);
            }
        }
        /// <summary>
        /// Element特殊处理
        /// </summary>
        public _SpecialDealXElement SpecialDealXElement { set; get; }
        
        public delegate void _SpecialDealXElement();
        
    }
}
