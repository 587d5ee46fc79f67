/*
 * Loads tree-shaped grid data in pages. The paged SQL selects the top-level rows. Each row's
 * children are then fetched through DoPrepareChildData and appended, level by level, to the same
 * list that is returned. The constructor requires the id field, the parent id field and the root
 * value. Two ready-made subclasses keep the query parameters, one as the raw IHashObject and one
 * converted to a typed object through the data source's converter.
 */
#region +-CodeDom/Galbenia/Script/SqlTreeGridDataSourceBase.cs-+
using System;
using System.Collections.Generic;

namespace Galbenia.Web.Script
{
    [Serializable]
    public abstract class SqlTreeGridDataSourceBase : SqlPagerDataSourceBase, ITreeGridPagerDataSource, ITreeGridDataLoad
    {
        protected SqlTreeGridDataSourceBase(String connectionString,String expandIDField,String expandParentIDField,Object expandRootValue)
            : base(connectionString)
        {
            // Null or empty field names and a null root value are rejected. An empty string as
            // root value still passes.
            if(String.IsNullOrEmpty(expandIDField) || String.IsNullOrEmpty(expandParentIDField) || expandRootValue==null)
            {
                throw new Exception("SqlTreeGridDataSourceBase必须指定expandIDField、expandParentIDField、expandRootValue参数，不能为空.");
            }
            ExpandIDField=expandIDField;
            ExpandParentIDField=expandParentIDField;
            ExpandRootValue=expandRootValue;
        }

        private String _expandIDField;
        public String ExpandIDField
        {
            get { return _expandIDField; }
            set { _expandIDField = value; }
        }
        private String _expandParentIDField;
        public String ExpandParentIDField
        {
            get { return _expandParentIDField; }
            set { _expandParentIDField = value; }
        }
        private Object _expandRootValue;
        public Object ExpandRootValue
        {
            get { return _expandRootValue; }
            set { _expandRootValue = value; }
        }

        /// <summary>
        /// Page rows A and B, where A has children A1 and A2 and A1 has child A11, give A, B, A1,
        /// A2, A11. Each child list is appended first and then searched for its own children.
        /// </summary>
        public Object DoPrepareData(DbHelper dbHelper, SqlPagerParams pagerParams, String sql)
        {
            HashObjectList list = (HashObjectList)dbHelper.Select(sql);
            if (this is ISqlPagerDataAfterSelect)
            {
                ((ISqlPagerDataAfterSelect)this).AfterSelect(dbHelper, pagerParams, list);
            }
            else if (this is ISqlPagerDataAfterLoad)
            {
                // Only the AfterSelect hook fits here, because the rows are read as a
                // HashObjectList rather than a DataTable.
                throw new Exception("ITreeGridDataLoad数据源下面，请将ISqlPagerDataAfterLoad接口改用ISqlPagerDataAfterSelect实现");
            }
            // The loop walks this copy of the page rows while children are appended to list.
            HashObjectList newList = new HashObjectList();
            newList.AddRange(list);
            BindChildData(dbHelper, pagerParams, newList, list);

            return list;
        }

        /// <summary>
        /// Children are added to sourceList and then searched themselves. The walk down a branch
        /// stops only where DoPrepareChildData returns null.
        /// </summary>
        protected virtual void BindChildData(DbHelper dbHelper, SqlPagerParams pagerParams, IHashObjectList list, HashObjectList sourceList)
        {
            foreach (HashObject rootHash in list)
            {
                IHashObjectList rows = DoPrepareChildData(dbHelper, pagerParams, rootHash);
                if (rows == null)
                {
                    continue;
                }
                sourceList.AddRange(rows);
                BindChildData(dbHelper, pagerParams, rows, sourceList);
            }
        }
        /// <summary>
        /// Returning null means a row has no children. Without an override, only the page rows are
        /// returned.
        /// </summary>
        public virtual IHashObjectList DoPrepareChildData(DbHelper dbHelper, SqlPagerParams pagerParams, HashObject rootHash)
        {
            return null;
        }
    }
    [Serializable]
    public abstract class SqlTreeGridDataSource : SqlTreeGridDataSourceBase
    {
        protected IHashObject queryParams;
        protected SqlTreeGridDataSource(String connectionString, String expandIDField, String expandParentIDField, Object expandRootValue)
            : base(connectionString, expandIDField, expandParentIDField, expandRootValue)
        {
            // Starts with an empty HashObject so GetQueryParams has a value before SetQueryParams
            // runs.
            queryParams = new HashObject();
        }
        public override void SetQueryParams(IHashObject queryParams)
        {
            base.SetQueryParams(queryParams);
            this.queryParams = queryParams;
        }
        public override Object GetQueryParams()
        {
            return this.queryParams;
        }
    }
    [Serializable]
    public abstract class SqlTreeGridDataSource<T> : SqlTreeGridDataSourceBase where T : new()
    {
        protected T queryParams;
        protected SqlTreeGridDataSource(String connectionString, String expandIDField, String expandParentIDField, Object expandRootValue)
            : base(connectionString, expandIDField, expandParentIDField, expandRootValue)
        {
            // The new() constraint provides a default parameters object before SetQueryParams
            // runs.
            this.queryParams = new T();

        }
        public override Object GetQueryParams()
        {
            return this.queryParams;
        }
        public override void SetQueryParams(IHashObject queryParams)
        {
            base.SetQueryParams(queryParams);
            // Needs SetObjectConverter to have run, since ConvertToType uses that converter.
            this.queryParams = ConvertToType<T>(queryParams);
        }
    }
}
#endregion -CodeDom/Galbenia/Script/SqlTreeGridDataSourceBase.cs-
