/*
 * A tree view that checks for a load method name before emitting its client script and passes that
 * name to the client as loadMethod.
 */
namespace Galbenia.Web.Script.UI
{
    /// <summary>
    /// 按需载入的树：展开节点时客户端调用页面的 WebMethod（LoadMethod）取得子节点。
    /// </summary>
    public class LazyTree : TreeView
    {
        private string loadMethod;

        protected override string GetCssClass()
        {
            return "TreeView LazyTree";
        }

        protected override string GetScriptTypeName()
        {
            return "LazyTree";
        }

        protected override void InitScript()
        {
            // The check runs before base.InitScript, so a missing LoadMethod fails with
            // MissingAttributeException before any script property is added.
            if (string.IsNullOrEmpty(loadMethod))
                throw new MissingAttributeException("LoadMethod");
            base.InitScript();
            AddScriptProperty("loadMethod", loadMethod);
        }

        /// <summary>
        /// 载入子节点的 WebMethod 名，参数为父节点的数据
        /// </summary>
        public string LoadMethod
        {
            get { return loadMethod; }
            set { loadMethod = value; }
        }
    }
}
