/*
 * Text-style grid column whose editor looks up matching records through a web method while the
 * user types. InitScript adds, after the base column properties, the target grid, the typing
 * interval and the web method name, plus the search and selected handlers.
 */
namespace Galbenia.Web.Script.UI
{
    /// <summary>SearchEditColumn 派生自文本列，编辑时其行为是：编辑框根据输入的值从服务器上查找相应的数据，如果找到，自动回填相应列的值，否则提示未找到匹配记录。<br/>查找的相应列需设置 Search 属性，其值是服务器上存储过程 ProcSearchByCode 的参数，取值请查看该存储过程。<br/>注意：一个表格应该只有一个 SearchEditColumn，因为只有一个列表可由存储过程 ProcSearchByCode 或者 ProcSearch 提供数据。
    /// <para>WebMethodName：webmethod 名称</para>
    /// </summary>
    public class SearchEditColumn : Column
    {
        private string onSearch;
        private string onSelected;
        private string grid;
        /// <summary>
        /// Delay in milliseconds used to space out lookups during fast typing; 500 unless set.
        /// </summary>
        private int interval = 500;
        private string webMethodName;

        protected override string GetScriptTypeName()
        {
            return "SearchEditColumn";
        }

        protected override void InitScript()
        {
            base.InitScript();
            AddScriptProperty("targetGrid", grid);
            // Added without a default argument, unlike the numeric properties of the image
            // columns.
            AddScriptProperty("interval", interval);
            AddScriptProperty("webMethodName", webMethodName);
            AddScriptEvent("search", onSearch);
            AddScriptEvent("selected", onSelected);
        }

        /// <summary>编辑框对应的数据窗口
        /// </summary>
        public string Grid
        {
            get { return grid; }
            set { grid = value; }
        }

        /// <summary>在窗口popup之前触发
        /// </summary>
        public string OnSearch
        {
            get { return onSearch; }
            set { onSearch = value; }
        }

        /// <summary>当popup窗口关闭，如果有选择项时触发
        /// </summary>
        public string OnSelected
        {
            get { return onSelected; }
            set { onSelected = value; }
        }

        /// <summary>web 方法
        /// </summary>
        public string WebMethodName
        {
            get { return webMethodName; }
            set { webMethodName = value; }
        }

        /// <summary>输入间隔时间，用于快速输入时可以减少查找服务器的频率，默认 500 毫秒。
        /// </summary>
        public int Interval
        {
            get { return interval; }
            set { interval = value; }
        }
    }
}
