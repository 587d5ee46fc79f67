/*
 * A hint block that starts hidden. It turns off layout support and replaces BlockEx's off-screen
 * positioning with Visible = false. It sends For and Wait to the client script as "for" and
 * "wait".
 */
using System;

namespace Galbenia.Web.Script.UI
{
    /// <summary>
    /// 提示块
    /// </summary>
    [ChildType(new Type[0], TypeName = "Control")]
    public class HintBlock : BlockEx
    {
        private string _for;
        private string _wait;

        public HintBlock()
            : base()
        {
            supportsLayout = false;
        }

        protected override string GetScriptTypeName()
        {
            return "HintBlock";
        }

        protected override void WriteStyle()
        {
            //默认不显示
            Visible = false;
        }

        /// <summary>
        /// 制定关联的元素
        /// </summary>
        public string For
        {
            get { return _for; }
            set { _for = value; }
        }

        /// <summary>
        /// 等待周期：毫秒
        /// </summary>
        public string Wait
        {
            // Wait is kept as a string and passed to the script unchanged; its summary gives the
            // unit as milliseconds.
            get { return _wait; }
            set { _wait = value; }
        }

        protected override void InitScript()
        {
            base.InitScript();
            AddScriptProperty("for", _for);
            AddScriptProperty("wait", _wait);
        }
    }
}
