namespace Galbenia.Web.Script.UI
{
    /// <summary>
    /// ListView 模板中的控件：不直接输出，而是把自己交给 ListView，由 ListView 把它的创建参数
    /// （GetCreateParams：客户端类型、属性、事件）交给客户端，为每个数据项创建。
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

        /// <summary>
        /// A template control is not a page control of its own: the ListView sends its create
        /// parameters, so nothing is registered here.
        /// </summary>
        public override void RegisterInitScript(HtmlTextWriter writer)
        {
        }
    }
}
