/*
 * Models tree data for script output. TreeNodeData is a node with text, a data payload and a child
 * list. DbTreeDataSource turns a flat DataTable of id and parent-id rows into nested
 * DbTreeNodeData nodes: it groups rows by parent id text, then walks down from the root id and
 * attaches each group under its parent node, either on a supplied root node or on the source
 * itself. TreeDataSource wraps another node's top-level children. Nodes hand out only text and
 * data through GetScriptData, and both data sources return null there.
 */
using System;
using System.Collections.Generic;
using System.Data;

using Galbenia.Common;

namespace Galbenia.Web.Script{
    /// <summary>
    /// 树节点集合
    /// </summary>
    public class TreeNodeCollection : List<ITreeNode> {

    }
    /// <summary>
    /// 树控件基本数据
    /// </summary>
    public class TreeNodeData : ITreeNode {
        #region Details
        #region fields
        private string text;
        private object data;
        #endregion
        public TreeNodeCollection ChildNodes {
            get { return childNodes; }
        }
        /// <summary>
        /// Created together with the node, so ChildNodes can be used at once; AddChild appends to
        /// this list.
        /// </summary>
        private TreeNodeCollection childNodes = new TreeNodeCollection();
        #endregion
        #region Constructors
        #region 构造函数
        public TreeNodeData() {
        }
        public TreeNodeData(string text) {
            this.text = text;
        }
        public TreeNodeData(string text, object data):this(text) {
            this.data = data;
        }
        #endregion
        #endregion
        #region Methods
        #region 公开方法
        public void AddChild(ITreeNode childNode) {
            childNodes.Add(childNode);
        }
        /// <summary>
        /// These overloads create the child, append it and return it, so calls can chain:
        /// root.AddChild("A").AddChild("B") gives A under root and B under A.
        /// </summary>
        public TreeNodeData AddChild(string text) {
            TreeNodeData data = new TreeNodeData(text);
            this.AddChild(data);
            return data;
        }
        public TreeNodeData AddChild(string text, object data) {
            TreeNodeData r = new TreeNodeData(text, data);
            this.AddChild(r);
            return r;
        }
        #endregion

        #region 接口实现
        /// <summary>
        /// Only text and data go into the script object; ChildNodes are not included.
        /// </summary>
        public virtual object GetScriptData() {
            return new _ScriptTreeNodeData(text,data);
        }
        #endregion
        #endregion

        #region Properties
        /// <summary>
        /// 树的文本
        /// </summary>
        public virtual string Text {
            get { return text; }
            set { this.text = value; }
        }
        /// <summary>
        /// 树的要记录的数据
        /// </summary>
        public virtual object Data {
            get { return data; }
            set { this.data = value; }
        }
        #endregion
        #region 节点数据类
        public class _ScriptTreeNodeData {
            public string _text;
            public object _data;
            public _ScriptTreeNodeData(string text, object data) {
                this._text = text;
                this._data = data;
            }
        }
        #endregion
    }
    /// <summary>
    /// 数据库树数据源
    /// </summary>
    public class DbTreeDataSource : ITreeNode {
        #region Fields
        /// <summary>
        /// 根节点，如果为null，则以本类为根节点
        /// </summary>
        private ITreeNode rootNode;
        /// <summary>
        /// 内存表
        /// </summary>
        private DataTable table;
        /// <summary>
        /// 表示节点文本的列名
        /// </summary>
        private string textFieldName;
        /// <summary>
        /// 表示节点编号的列名
        /// </summary>
        private string idFieldName;
        /// <summary>
        /// 表示节点父编号的列名
        /// </summary>
        private string parentIdFieldName;
        /// <summary>
        /// 根节点编号
        /// </summary>
        private string rootId;
        /// <summary>
        /// 父编号到记录的缓存
        /// </summary>
        private IDictionary<string, IList<DataRow>> tableCache;
        /// <summary>
        /// 树的节点集
        /// </summary>
        private TreeNodeCollection childNodes = new TreeNodeCollection();

        #endregion
        #region Constructors
        #region .ctors

        public DbTreeDataSource(DataTable table, string textFieldName, string idFieldName, string parentIdFieldName, object rootId)
            : this(null, table, textFieldName, idFieldName, parentIdFieldName, rootId) {
        }
        /// <summary>
        /// rootNode may be null; nodes are then attached to this source's own ChildNodes. rootId is
        /// stored as text because parent ids are grouped by their ToString() value, so root 0
        /// matches any parent cell whose text is "0".
        /// </summary>
        public DbTreeDataSource(ITreeNode rootNode, DataTable table, string textFieldName, string idFieldName, string parentIdFieldName, object rootId) {
            this.rootNode = rootNode;
            if (table == null) {
                throw new ArgumentNullException("table");
            }
            if (String.IsNullOrEmpty(textFieldName)) {
                throw new ArgumentNullException("textFieldName");
            }
            if (String.IsNullOrEmpty(idFieldName)) {
                throw new ArgumentNullException("idFieldName");
            }
            if (String.IsNullOrEmpty(parentIdFieldName)) {
                throw new ArgumentNullException("parentIdFieldName");
            }
            if (rootId == null) {
                throw new ArgumentNullException("rootId");
            }
            this.table = table;
            this.textFieldName = textFieldName;
            this.idFieldName = idFieldName;
            this.parentIdFieldName = parentIdFieldName;
            this.rootId = rootId.ToString();
            // Init runs last because it reads every field assigned above.
            this.Init();
        }
        #endregion
        #endregion

        #region Methods
        /// <summary>
        /// 初始化树控件
        /// </summary>
        private void Init() {
            ///将数据表按照父ID分组进行缓存
            tableCache = new Dictionary<string, IList<DataRow>>();
            string parentId;
            IList<DataRow> cachedRows;
            // Example: rows (1, parent 0), (2, parent 0) and (3, parent 1) give the buckets "0":
            // [1, 2] and "1": [3]. A DBNull parent turns into the empty-string key.
            foreach (DataRow e in table.Rows) {
                parentId = e[parentIdFieldName].ToString();
                cachedRows = tableCache.ContainsKey(parentId) ? tableCache[parentId] : null;
                if (cachedRows == null) {
                    cachedRows = new List<DataRow>();
                    tableCache[parentId] = cachedRows;
                }
                cachedRows.Add(e);
            }

            ///为树控件添加节点数据
            InitNode(rootNode ?? this, rootId);
        }
        // 初始化节点
        private void InitNode(ITreeNode node, string parentId) {
            ///查找当前节点下的子节点
            IList<DataRow> rows = tableCache.ContainsKey(parentId) ? tableCache[parentId] : null;
            ///移除当前节点缓存
            tableCache.Remove(parentId);
            // The bucket is removed before descending, so each parent id's rows are attached once
            // at most. A row that names itself as parent, or any cycle of ids, therefore stops
            // instead of recursing forever. Rows whose parent chain never reaches rootId stay in
            // tableCache and are not shown. With the buckets above and rootId 0, rows 1 and 2 go
            // under the root and row 3 goes under node 1.
            if (rows != null) {
                DbTreeNodeData n;
                String id;
                foreach (DataRow e in rows) {
                    n = new DbTreeNodeData(e, textFieldName);
                    id = e[idFieldName].ToString();
                    // A node's whole subtree is built before the node is appended to its parent.
                    InitNode(n, id);
                    node.ChildNodes.Add(n);
                }
            }
        }
        #endregion
        #region Properties
        /// <summary>
        /// 树的节点集
        /// </summary>
        public TreeNodeCollection ChildNodes {
            get { return childNodes; }
        }
        #endregion
        #region etc
        public object GetScriptData() {
            // The source has no text or data of its own, so there is nothing to send for it.
            return null;
        }
        #endregion
    }
    /// <summary>
    /// 树状态面板复合数据源
    /// </summary>
    public class TreeDataSource : ITreeNode {
        /// <summary>
        /// 树结点集合
        /// </summary>
        public TreeDataSource(ITreeNode rootNode) {
            // Copies references to the root's current top-level nodes into a new list. Nodes added
            // to rootNode later do not appear here, but changes made inside the shared nodes do.
            foreach(ITreeNode e in rootNode.ChildNodes) {
                childNodes.Add(e);
            }
        }
        #region ITreeNode 成员
        private TreeNodeCollection childNodes = new TreeNodeCollection();
        /// <summary>
        /// 树的顶级节点集合
        /// </summary>
        public TreeNodeCollection ChildNodes {
            get { return childNodes; }
        }
        #region etc
        public object GetScriptData() {
            return null;
        }

        #endregion
        #endregion
    }
    /// <summary>
    /// 数据库树节点数据
    /// </summary>
    internal class DbTreeNodeData : TreeNodeData {
        /// <summary>
        /// 以包装数据行的方式创建一个 TreeNodeData 实例
        /// </summary>
        /// <param name="row">数据行</param>
        public DbTreeNodeData(DataRow row, string textFieldName)
            : base(Convert.ToString(row[textFieldName]), DbHelper.DataRowToObject(row)) {
        }
    }
}
