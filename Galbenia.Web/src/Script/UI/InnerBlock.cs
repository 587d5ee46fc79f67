/*
 * A BlockEx that names both its client script type and its CSS class "InnerBlock", and keeps
 * BlockEx's rendering and off-screen style.
 */
using System;

namespace Galbenia.Web.Script.UI
{
    [ChildType(new Type[0], TypeName = "Control")]
    public class InnerBlock : BlockEx
    {
        /// <summary>
        /// 获得控件客户端脚本类型名
        /// </summary>
        protected override string GetScriptTypeName()
        {
            return "InnerBlock";
        }
        /// <summary>
        /// 获得控件客户端Css类名
        /// </summary>
        protected override string GetCssClass()
        {
            return "InnerBlock";
        }
    }
}
