/*
 * Rewrites a "~/" link into a site URL before the TreeNode logic builds the node, so the node data
 * holds the converted address.
 */
namespace Galbenia.Web.Script.UI
{
    /// <summary>
    /// 导航树的节点：Value 为链接地址（~/ 开头时换成站点地址）。
    /// </summary>
    public class NavTreeNode : TreeNode
    {
        public override void DoTag(HtmlTextWriter writer)
        {
            // Other links, and empty or null ones, stay unchanged.
            if (!string.IsNullOrEmpty(Value) && Value.StartsWith("~/"))
                Value = context.ConvertUrl(Value);
            base.DoTag(writer);
        }
    }
}
