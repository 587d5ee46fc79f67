/*
 * A grid that shows rows as an expandable tree. It sends the client three values: the row ID
 * field, the parent ID field and the root value that identifies top-level rows. When paging is
 * turned on, these values come from the data source, which must implement
 * ITreeGridPagerDataSource.
 */
using System;
using System.Web.UI;
namespace Galbenia.Web.Script.UI
{
    /// <summary>
    /// 无限层级树
    /// <code type="gspx">&lt;galbenia:TreeGrid ID="TreeGrid1" runat="server" Width="100%" Height="500px">
    /// &lt;Columns>
    ///    &lt;galbenia:TreeColumn name="SortNo" width="120" />
    ///    &lt;galbenia:TreeColumn HeaderText="学号" name="UserCode" width="120" />
    ///    &lt;galbenia:TreeColumn HeaderText="姓名" name="UserName" width="100" />
    /// &lt;/Columns>
    /// &lt;/galbenia:TreeGrid></code>
    /// </summary>
    [ChildType(TypeName = "Column")]    
    public class TreeGrid : Grid
    {
        private string _expandIDField;
        private string _expandParentIDField;
        private object _rootValue=0;

        public TreeGrid()
        {
            // Turns StrongFocus off for tree grids.
            StrongFocus = false;
        }

        protected override string GetScriptTypeName()
        {
            return "TreeGrid";
        }

        protected override void InitScript()
        {
            base.InitScript();
        }

        protected override void AddDataSourceScript()
        {
            // When paging is on, a data source of any other type throws InvalidOperationException.
            // The source's expand settings then replace any set on the control.
            if (this.Pager != PagerPosition.None)
            {
                if (!(this.DataSource is ITreeGridPagerDataSource))
                {
                    throw new InvalidOperationException("TreeGrid的分页数据源必须是ITreeGridPagerDataSource类型");
                }
                ITreeGridPagerDataSource ds = this.DataSource as ITreeGridPagerDataSource;
                this.ExpandIDField = ds.ExpandIDField;
                this.ExpandParentIDField = ds.ExpandParentIDField;
                this.ExpandRootValue= ds.ExpandRootValue;
            }
            // The expand properties are added before the base data-source script.
            AddScriptProperty("expandIDField", ExpandIDField);
            AddScriptProperty("expandParentIDField", ExpandParentIDField);
            // The root value defaults to 0, the same value passed here as the third argument.
            AddScriptProperty("expandRootValue", ExpandRootValue, 0);
            base.AddDataSourceScript();
        }

        public string ExpandIDField
        {
            get { return _expandIDField; }
            set { _expandIDField = value; }
        }
        public string ExpandParentIDField
        {
            get { return _expandParentIDField; }
            set { _expandParentIDField = value; }
        }
        public object ExpandRootValue
        {
            get { return _rootValue; }
            set { _rootValue = value; }
        }

    }
}
