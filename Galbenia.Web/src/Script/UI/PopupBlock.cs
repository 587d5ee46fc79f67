/*
 * A BlockEx with the script type "PopupBlock" that turns layout support off in its constructor and
 * keeps BlockEx's off-screen rendering.
 */
using System;

namespace Galbenia.Web.Script.UI
{
    /// <summary>
    /// 弹出层
    /// </summary>
    [ChildType(new Type[0], TypeName = "Control")]
	public class PopupBlock : BlockEx
    {
        public PopupBlock()
            : base()
        {
            supportsLayout = false;
        }

        /// <summary>
        /// 获得控件客户端脚本类型名
        /// </summary>
        protected override string GetScriptTypeName()
        {
            return "PopupBlock";
        }
    }
}
