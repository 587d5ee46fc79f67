/*
 * A progress bar rendered as a div around its body, with script type and CSS class both
 * "ProgressBar". InitScript sends Value and ShowValue to the client script, while Width and Height
 * are stored straight in the control's Style.
 */
using System;

namespace Galbenia.Web.Script.UI
{
    /**
     *进度条
     * */
    [ChildType(new Type[0], TypeName = "Control")]
    public class ProgressBar : WebControlEx
    {
        #region base
        /// <summary>
        /// 获得控件客户端脚本类型名
        /// </summary>
        protected override string GetScriptTypeName()
        {
            return "ProgressBar";
        }
        /// <summary>
        /// 获得控件客户端Css类名
        /// </summary>
        protected override string GetCssClass()
        {
            return "ProgressBar";
        }

        /// <summary>
        /// 初始客户端脚本
        /// </summary>
        protected override void InitScript()
        {
            base.InitScript();

            //值
            AddScriptProperty("value", _value, 0);

            //是否显示值
            AddScriptProperty("showValue", _showValue, true);
        }
        
        /// <summary>
        /// 输出控件开始部分
        /// </summary>
        /// <param name="writer">The writer to write to.</param>
        protected override void BeginRender(HtmlTextWriter writer)
        {
            base.BeginRender(writer);
            writer.WriteBeginDiv();
        }

        /// <summary>
        /// 输出控件结束部分
        /// </summary>
        /// <param name="writer">The writer to write to.</param>
        protected override void EndRender(HtmlTextWriter writer)
        {
            base.EndRender(writer);
            // The body is written inside the div opened in BeginRender, and WriteEndTag closes
            // that div.
            InvokeBody(writer);
            writer.WriteEndTag();
        }
        #endregion base

        /// <summary>
        /// 宽度
        /// </summary>
        public int Width
        {
            // Width and Height have no backing fields; they read and write Style.Width and
            // Style.Height, so setting them changes the rendered style.
            get { return Style.Width; }
            set { Style.Width = value; }
        }

        /// <summary>
        /// 高度
        /// </summary>
        public int Height
        {
            get { return Style.Height; }
            set { Style.Height = value; }
        }

        /// <summary>
        /// 值 
        /// </summary>
        public int Value
        {
            get { return _value; }
            set { _value = value; }
        }

        /// <summary>
        /// 是否显示值（0-100）
        /// </summary>
        public bool ShowValue
        {
            get { return _showValue; }
            set { _showValue = value; }
        }

        #region field
        private int _value = 0;

        private bool _showValue = true;
        #endregion field
    }
}
