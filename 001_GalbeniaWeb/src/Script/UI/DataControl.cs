using System.Collections.Generic;

namespace Galbenia.Web.Script.UI
{
    /// <summary>
    /// ListView 模板中的控件：不直接输出，而是把创建参数（客户端类型、属性、事件）交给 ListView，
    /// 由客户端为每个数据项创建。
    /// </summary>
    public abstract class DataControl : ScriptControl
    {
        public override void DoTag(HtmlTextWriter writer)
        {
            ListView view = (ListView)FindAncestorWithType(typeof(ListView));
            if (view == null)
            {
                throw new ScriptException(GetType().Name + " 只能放在 ListView 的 ListTemplate 中");
            }
            view.AddControl(this);
        }

        public override void RegisterInitScript(HtmlTextWriter writer)
        {
        }

        /// <summary>
        /// { type: 客户端类型全名, properties: {...}, events: {...} }
        /// </summary>
        internal IHashObject GetCreateParams()
        {
            InitScript();
            HashObject result = new HashObject();
            result["type"] = ScriptTypeFullName;
            result["properties"] = new Dictionary<string, object>(properties);
            result["events"] = new Dictionary<string, string>(events);
            return result;
        }
    }
}
