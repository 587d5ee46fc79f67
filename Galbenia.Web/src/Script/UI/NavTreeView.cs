/*
 * A TreeView whose client script type is NavTreeView and which adds the target window or frame
 * name to the script properties.
 */
namespace Galbenia.Web.Script.UI
{
    /// <summary>
    /// 导航树：节点带链接地址，点击时在 Target 中打开。
    /// </summary>
    [ChildType(typeof(NavTreeNode))]
    public class NavTreeView : TreeView
    {
        private string target;

        protected override string GetCssClass()
        {
            // Both classes are kept so that the TreeView styles still apply.
            return "TreeView NavTreeView";
        }

        protected override string GetScriptTypeName()
        {
            return "NavTreeView";
        }

        protected override void InitScript()
        {
            base.InitScript();
            // This is added after the base properties, and a null target is passed to
            // AddScriptProperty as it is.
            AddScriptProperty("target", target);
        }

        /// <summary>
        /// 打开链接的窗口或框架名
        /// </summary>
        public string Target
        {
            get { return target; }
            set { target = value; }
        }
    }
}
