/*
 * Base class for client-side actions that attach to the nearest enclosing UI control tag.
 * RegisterInitScript derives an ID from the bound control when none is set, processes the tag
 * body, then registers the init script. InitScript adds the script include, the event, control, id
 * and condition properties, and the before/after execute handlers; subclasses add their own
 * properties after calling it. The bound control is found lazily by walking up the tag tree, then
 * cached in bindControl.
 */
using System;
using Galbenia.Web.Script.UI;

namespace Galbenia.Web.Script.Actions
{
    /// <summary>
    ///  通过 FindAncestorWithType 找到所在控件，并添加相关行动代码
    /// </summary>
    public abstract class ControlAction : ScriptControl
    {
        /// <summary>
        /// Default event name: the starting value of _event and the third argument passed when
        /// "event" is added.
        /// </summary>
        private static string cClick = "click";

        private Galbenia.Web.Script.UI.Control bindControl;
        private string onBeforeExecute;
        private string onAfterExecute;
        private string _event = cClick;
        private string _if;

        protected override string GetScriptNamespace()
        {
            return "Sys.UI.Actions";
        }

        public override void RegisterInitScript(HtmlTextWriter writer) 
        {
            // With no explicit ID, the ID becomes the bound control's ID, an underscore, then
            // GetID(). For a control "btnPrint" the ID starts with "btnPrint_". Reading
            // BindControl here also throws when there is no enclosing control.
            if (String.IsNullOrEmpty(InternalID))
            {
                ID = BindControl.ID + "_" + GetID();
            }
            // The body is processed before registration, so nested tags have already run when the
            // init script is registered.
            InvokeBody(writer);
            RegisterInitScript(ID, null);
        }

        protected override void InitScript()
        {
            Page.RegisterGalbeniaScriptResourceInclude("js/controlsEx.js");
            AddScriptProperty("event", _event, cClick);
            AddScriptProperty("controlId", BindControl.ID);
            AddScriptProperty("id", ClientID);
            AddScriptProperty("if", _if);
            AddScriptEvent("beforeExecute", onBeforeExecute);
            AddScriptEvent("afterExecute", onAfterExecute);
        }

        /// <summary>附加到哪个控件
        /// </summary>
        public Galbenia.Web.Script.UI.Control BindControl
        {
            get
            {
                // The search runs once and its result is cached. A value assigned through the
                // setter skips the search entirely.
                if (bindControl == null)
                {
                    bindControl = (Galbenia.Web.Script.UI.Control)FindAncestorWithType(typeof(Galbenia.Web.Script.UI.Control));
                    if (bindControl == null)
                    {
                        throw new ScriptTagException("This tag must be enclosed inside a Control tag");
                    }
                }
                return bindControl;
            }
            set { bindControl = value; }
        }

        /// <summary>附加的事件名称
        /// </summary>
        public string Event
        {
            get { return _event; }
            set { _event = value; }
        }

        public string OnBeforeExecute
        {
            get { return onBeforeExecute; }
            set { onBeforeExecute = value; }
        }

        public string OnAfterExecute
        {
            get { return onAfterExecute; }
            set { onAfterExecute = value; }
        }

        /// <summary>如果存在，其值为执行脚本的表达式，如果最终值为 false 将不执行
        /// </summary>
        public string If
        {
            get { return _if; }
            set { _if = value; }
        }
    }
}
