/*
 * Turns one user-defined field record into a single XElement control description, and the record's
 * numbers pick the builder. DefinedType picks the family: 0 gives a form edit control, and 1 or 2
 * gives a grid column. DataType then picks the kind: 0 is text, or a dropdown when DropDownItems
 * is non-empty, 1 is a number and 2 is a date. Any other value of either number yields null, so
 * callers must handle a missing control.
 */
using System;
using System.Xml.Linq;

namespace D9.UserDefined
{
    /// <summary>
    /// 单据自定义字段控制XElement创建类
    /// 创建Attribute属性不要填写Id属性，但Name必须按照需求配置完整
    /// *构造函数给在构建XElement字段的类型
    /// </summary>
    public class BillDefinedControl
    {
        /// <summary>
        /// Set by the constructor and passed only to number columns, where 0 gives them an OnChange
        /// handler. It is separate from the record's own DefinedType.
        /// </summary>
        private int DefinedType;

        public BillDefinedControl(int Type)
        {
            DefinedType = Type;
        }
        /// <summary>
        ///一种控件建立方法 。根据控件类型返回单个控件XElement
        /// </summary>
        /// <param name="userParam">自定义字段信息</param>
        /// <returns></returns>
        public XElement CreateControl(UserDefinedModel userParam)
        {
            // Example: DefinedType 2 with DataType 1 falls through case 1 into CreateColumnControl
            // and returns a NumberColumn element.
            switch (userParam.DefinedType)
            {
                case 0:
                    return CreateEditControl(userParam);
                case 1:
                case 2:
                    return CreateColumnControl(userParam);
                default:
                    return null;
            } 
        }
        /// <summary>
        /// 编辑控件建立方法
        /// </summary>
        /// <param name="userParam">自定义字段信息</param>
        /// <returns></returns>
        public XElement CreateEditControl(UserDefinedModel userParam)
        {
            // This placeholder never reaches the caller: every handled case replaces it with a
            // builder result, and the default case returns null.
            XElement element = new XElement("default");
            switch (userParam.DataType)
            {
                case 0:
                    // A null or empty DropDownItems means a free-text field; any content, even a
                    // single item, switches to a dropdown.
                    if (string.IsNullOrEmpty(userParam.DropDownItems))
                    {
                        element = new UserDefinedTextEdit().ControlToXElement(userParam);
                    }
                    else
                    {
                        element = new UserDefinedDropDownEdit().ControlToXElement(userParam);
                    }
                    break;
                case 1:
                    element = new UserDefinedNumberEdit().ControlToXElement(userParam);
                    break;
                case 2:
                    element = new UserDefinedDateEdit().ControlToXElement(userParam);
                    break;
                default:
                    return null;
            }
            return element;
        }
        /// <summary>
        /// 明细控件建立方法
        /// </summary>
        /// <param name="userParam">自定义字段信息</param>
        /// <returns></returns>
        public XElement CreateColumnControl(UserDefinedModel userParam)
        {
            switch (userParam.DataType)
            {
                case 0:
                    if (string.IsNullOrEmpty(userParam.DropDownItems))
                    {
                        return new UserDefinedTextColumn().ControlToXElement(userParam);
                    }
                    else
                    {
                        return new UserDefinedDropDownColumn().ControlToXElement(userParam);
                    }
                case 1:
                    // Only number columns receive the type given to this class's constructor.
                    return new UserDefinedNumberColumn(DefinedType).ControlToXElement(userParam);
                case 2:
                    return new UserDefinedDateColumn().ControlToXElement(userParam);
                default:
                    return null;
            }
        }
    }
}
