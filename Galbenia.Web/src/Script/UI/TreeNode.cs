/*
 * Builds tree data from nested tags. Each DoTag run creates a TreeNodeData and attaches it to the
 * nearest enclosing TreeNode's data, or to the TreeView's top-level Nodes when there is no
 * enclosing node.
 */
namespace Galbenia.Web.Script.UI
{
    /// <summary>
    /// TreeView 中写在页面里的节点；可以嵌套。节点数据为 Text 与 Value。
    /// </summary>
    [ChildType(typeof(TreeNode))]
    public class TreeNode : Tag
    {
        private string text;
        private string value;
        private TreeNodeData node;

        public override void DoTag(HtmlTextWriter writer)
        {
            // The node is assigned before the body runs, so child TreeNode tags executing inside
            // InvokeBody can find it on this tag. A tag repeated by a loop creates a new node each
            // time.
            node = new TreeNodeData(text, value);
            // The enclosing node, also across flow tags (ForEach, If) that generate nodes.
            TreeNode parentNode = FindAncestorWithType(typeof(TreeNode)) as TreeNode;
            if (parentNode != null)
            {
                parentNode.node.AddChild(node);
            }
            else
            {
                TreeView view = FindAncestorWithType(typeof(TreeView)) as TreeView;
                if (view == null)
                    throw new ScriptTagException("TreeNode 必须放在 TreeView 中");
                view.Nodes.Add(node);
            }
            InvokeBody(writer);
        }

        public string Text
        {
            get { return text; }
            set { text = value; }
        }

        public string Value
        {
            get { return value; }
            set { this.value = value; }
        }
    }
}
