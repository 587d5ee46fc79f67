/*
 * Builds tree-shaped paged data sources from a flat DataTable in which each row holds its own id
 * and its parent id. The base class adds the root condition to the view filter it gets from its
 * base. GetItemList pages over the rows of the default view. After each of those rows it copies
 * that row's descendants, depth-first and from the whole table, into a clone, then hands the
 * result to DbHelper.DataTableToItemList. The two subclasses differ only in how they keep query
 * parameters: as the raw IHashObject, or converted to a typed T.
 */
using System;
using System.Data;
using System.Linq;
using Galbenia.Common;

namespace Galbenia.Web.Script {
    /// <summary>
    /// 指明字段的树 PagerDataSource 的基类
    /// </summary>
    [Serializable]
    public abstract class DbTreeGridDataSourceBase : DbPagerDataSourceBase , ITreeGridPagerDataSource {
        /// <summary>
        /// 指明字段
        /// </summary>
        private String expandIDField;
        private String expandParentIDField;
        private object expandRootValue;

        protected DbTreeGridDataSourceBase(String connectionString, String expandIDField, String expandParentIDField, object expandRootValue) : base(connectionString) {
            // The filter and the child search both need all three settings. An empty-string root
            // value is accepted; only null is rejected.
            if (string.IsNullOrEmpty(expandIDField) || string.IsNullOrEmpty(expandParentIDField) || expandRootValue == null) {
                throw new Exception("DbTreeGridDataSourceBase必须指定expandIDField、expandParentIDField、expandRootValue参数，不能为空.");
            }
            this.ExpandIDField = expandIDField;
            this.ExpandParentIDField = expandParentIDField;
            this.ExpandRootValue = expandRootValue;
        }

        #region ITreeGridPagerDataSource 成员
        public string ExpandIDField {
            get {
                return expandIDField;
            }
            set {
                expandIDField = value;
            }
        }

        public string ExpandParentIDField {
            get {
                return expandParentIDField;
            }
            set {
                expandParentIDField = value;
            }
        }

        public object ExpandRootValue {
            get {
                return expandRootValue;
            }
            set {
                expandRootValue = value;
            }
        }
        #endregion

        /// <summary>
        /// 表示当前视图的顶级行对应的试图筛选
        /// </summary>
        string RootFilter {
            get{
                // An empty root value becomes a quoted empty string, so root "" with parent field
                // ParentID gives ParentID=''. Any other value is inserted unquoted, so root 0
                // gives ParentID=0.
                if (StringUtils.IsEmpty(this.ExpandRootValue.ToString())) {
                    return String.Format("{0}={1}", this.ExpandParentIDField, "''");
                }
                return String.Format("{0}={1}", this.ExpandParentIDField, this.ExpandRootValue);
            }
        }
        protected override string GetDataViewFilter(DataTable table) {
            string f = base.GetDataViewFilter(table);
            // Example: a base filter Name LIKE 'a%' gives Name LIKE 'a%' AND ParentID=0; with no
            // base filter the result is ParentID=0 alone.
            return string.IsNullOrEmpty(f)? this.RootFilter : String.Format("{0} AND {1}", f, RootFilter);
        }

        public override int GetItemCount() {
            // Counts rows of the default view only, so the descendants that GetItemList adds are
            // not part of the count.
            return this.GetQueryData().DefaultView.Count;
        }

        public override object GetItemList(int first, int count) {
            // 获取查询数据
            DataTable table = this.GetQueryData();
            DataView dv = table.DefaultView;
            // 如果 count 为 -1 ，则表示获取所有的数据
            if (count < 0) { // 获取全部数据
                count = dv.Count;
            }
            // 计算实际获得数量
            int actualCount = Math.Min(count,
                first < dv.Count ? dv.Count - first : dv.Count);
            // Example with 10 rows in the view: first 8 with count 5 yields 2 rows starting at
            // index 8. first 12 is past the end, so paging restarts at 0 and yields 5 rows.
            if (first < dv.Count) {
                actualCount = Math.Min(count, dv.Count - first);
            } else { // 越界时
                actualCount = Math.Min(count, dv.Count);
                first = 0;
            }

            // Clone copies the schema without rows, so ItemArray values taken from the source fit
            // the result columns.
            DataTable results = table.Clone();
            // 查找子项数据
            for (int i = 0; i < actualCount; i++) {
                // Top-level rows come from the view and descendants from the unfiltered table, so
                // each page lists a parent followed by its subtree. Ids are matched as text.
                DataRow row = table.DefaultView[first + i].Row;
                results.Rows.Add(row.ItemArray);//先添加顶层的数据
                //递归查找子项数据
                buildChildData(table, results, row[this.ExpandIDField].ToString());
            }

            return DbHelper.DataTableToItemList(results, 0, -1);
        }

        /// <summary>
        /// Scans every row of source for rows whose parent id text equals id, appends each one,
        /// then recurses with that row's id. A row is not recursed into when it is its own parent,
        /// or when its id is empty or equals the root value, since that would add the same rows
        /// again. Example with root 0: row 2 with parent 1 follows row 1, and rows with parent 2
        /// follow row 2.
        /// </summary>
        private void buildChildData(DataTable source, DataTable table, String id) {
            for (int i = 0; i < source.Rows.Count; i++) {
                DataRow r = source.Rows[i];
                String parentID = r[this.ExpandParentIDField].ToString();
                if (parentID != id) {//如果不是当前节点编号对应行的条件
                    continue;
                }
                table.Rows.Add(r.ItemArray);//添加到新表，如果到此结束则添加的行是当前id对应行的子行
                String rowID =  r[this.ExpandIDField].ToString();
                parentID = r[this.ExpandParentIDField].ToString();
                if (rowID == parentID) { // 指明根节点本身
                    continue;//已经添加了
                }
                if (String.IsNullOrEmpty(rowID) || rowID == this.ExpandRootValue.ToString()) {// 无 ID 值的行为根节点本身
                    continue;//已经添加了
                }
                buildChildData(source, table, rowID);//把孙级节点添加到新表
            }
        }        

    }
    /// <summary>
    /// 树控件 . SQL语句和扩展ID字段放在这里
    /// </summary>
    [Serializable]
    public abstract class DbTreeGridDataSource : DbTreeGridDataSourceBase {
        /// <summary>
        /// 查询参数
        /// </summary>
        protected IHashObject queryParams;

        protected DbTreeGridDataSource(String connectionString, String expandIDField, String expandParentIDField, object expandRootValue)
            : base(connectionString, expandIDField, expandParentIDField, expandRootValue) {
            // Starts with an empty HashObject, so GetQueryParams returns an object before any
            // parameters are set.
            this.queryParams = new HashObject();
        }
        /// <summary>
        /// 设置当前查询参数
        /// </summary>
        /// <param name="queryParams">查询参数</param>
        public override void SetQueryParams(IHashObject queryParams) {
            base.SetQueryParams(queryParams);
            // Stores the caller's object itself, not a copy, so later changes the caller makes to
            // it show up here.
            this.queryParams = queryParams;
        }
        /// <summary>
        /// 获取当前查询参数
        /// </summary>
        /// <returns>一个 HashObject 实例</returns>
        public override object GetQueryParams() {
            return this.queryParams;
        }
    }

    /// <summary>
    /// 指明字段的查询实体类树
    /// </summary>
    [Serializable]
    public abstract class DbTreeGridDataSource<T> : DbTreeGridDataSourceBase where T : new() {
        /// <summary>
        /// 查询参数
        /// </summary>
        protected T queryParams;

        protected DbTreeGridDataSource(String connectionString, String expandIDField, String expandParentIDField, object expandRootValue)
            : base(connectionString, expandIDField, expandParentIDField, expandRootValue) {
            // Same choice as in the constructor of DbPagerDataSource<T>: default(T) for value
            // types, a new T otherwise.
            queryParams = default(T) != null ? default(T) : Activator.CreateInstance<T>();
        }
        /// <summary>
        /// 获取当前查询参数
        /// </summary>
        /// <returns>查询参数实例</returns>
        public override object GetQueryParams() {
            return queryParams;
        }

        /// <summary>
        /// 设置当前查询参数
        /// </summary>
        /// <param name="queryParams">查询参数</param>
        public override void SetQueryParams(IHashObject queryParams) {
            base.SetQueryParams(queryParams);
            // Converted after the base call; the new T replaces the previous one.
            this.queryParams = ConvertToType<T>(queryParams);
        }        
    }

}
