/*
 * Gathers tree nodes for the client TreeView script. InitScript serializes the DataSource nodes,
 * then the nodes that TreeNode tags add to Nodes, converts each with GetNodeScript, and registers
 * the click handlers. Rendering opens a div, runs the body in EndRender so the TreeNode tags
 * execute, then closes the div. GetNodeScriptData gives page methods the same node format.
 */
using System.Collections.Generic;

namespace Galbenia.Web.Script.UI
{
    /// <summary>
    /// 树控件：节点来自 DataSource（ITreeNode）和/或其中的 TreeNode 标签，由客户端（TreeView）画出。
    /// 节点数据为 { data: 节点数据, children: [...] } 的嵌套数组。
    /// </summary>
    [ChildType(typeof(TreeNode))]
    public class TreeView : WebControlEx
    {
        /// <summary>
        /// Holds the top-level nodes that TreeNode tags add through the Nodes property.
        /// </summary>
        private readonly TreeNodeCollection nodes = new TreeNodeCollection();
        private ITreeNode dataSource;
        private string onNodeClick;
        private string onNodeDblClick;
        private bool showRoot = true;

        protected override string GetCssClass()
        {
            return "TreeView";
        }

        protected override string GetScriptTypeName()
        {
            return "TreeView";
        }

        protected override void InitScript()
        {
            base.InitScript();
            List<object> items = new List<object>();
            if (dataSource != null)
            {
                // With ShowRoot, the DataSource itself is the single first item. Without it, its
                // children become top-level items and the root's own data is not sent.
                if (showRoot)
                    items.Add(GetNodeScript(dataSource));
                else
                    foreach (ITreeNode child in dataSource.ChildNodes)
                        items.Add(GetNodeScript(child));
            }
            // Tag-defined nodes always follow the DataSource nodes.
            foreach (ITreeNode node in nodes)
                items.Add(GetNodeScript(node));
            AddScriptProperty("nodes", items);
            AddScriptEvent("nodeClick", onNodeClick);
            AddScriptEvent("nodeDblClick", onNodeDblClick);
        }

        /// <summary>
        /// A node and, recursively, its children.
        /// </summary>
        internal static IHashObject GetNodeScript(ITreeNode node)
        {
            HashObject result = new HashObject();
            result["data"] = node.GetScriptData();
            // Leaves get no children key at all. For example, a root with two leaf children gives
            // { data, children: [ { data }, { data } ] }.
            if (node.ChildNodes.Count > 0)
            {
                // Children keep the order of ChildNodes.
                List<object> children = new List<object>(node.ChildNodes.Count);
                foreach (ITreeNode child in node.ChildNodes)
                    children.Add(GetNodeScript(child));
                result["children"] = children;
            }
            return result;
        }

        /// <summary>
        /// 供页面方法返回给客户端 TreeView 的节点数据：节点及其全部子节点，格式与 nodes 的一项相同。
        /// 数据源不是 ITreeNode（或为 null）时返回 null。
        /// </summary>
        public static object GetNodeScriptData(object node)
        {
            ITreeNode treeNode = node as ITreeNode;
            if (treeNode == null)
            {
                return null;
            }
            // This uses the same recursion as InitScript, so the result matches one entry of the
            // nodes array.
            return GetNodeScript(treeNode);
        }

        protected override void BeginRender(HtmlTextWriter writer)
        {
            base.BeginRender(writer);
            // The div is opened after the base begin-render output and closed in EndRender after
            // the body.
            writer.WriteBeginDiv();
        }

        protected override void EndRender(HtmlTextWriter writer)
        {
            base.EndRender(writer);
            // The TreeNode tags add their nodes while the body runs.
            InvokeBody(writer);
            writer.WriteEndTag();
        }

        /// <summary>
        /// TreeNode 标签加入的顶层节点
        /// </summary>
        internal TreeNodeCollection Nodes
        {
            get { return nodes; }
        }

        public ITreeNode DataSource
        {
            get { return dataSource; }
            set { dataSource = value; }
        }

        /// <summary>
        /// 是否显示 DataSource 本身作为根节点（默认显示）
        /// </summary>
        public bool ShowRoot
        {
            get { return showRoot; }
            set { showRoot = value; }
        }

        public string OnNodeClick
        {
            get { return onNodeClick; }
            set { onNodeClick = value; }
        }

        public string OnNodeDblClick
        {
            get { return onNodeDblClick; }
            set { onNodeDblClick = value; }
        }
    }
}
