/*
 * Wraps one pager's data source and answers the pager web methods. GetPagerData applies query
 * params, sort order and filter, then fetches a page with its count and optional extras into a
 * HashObject. Those extras are column expands, cell merges, query state and page index.
 * SetQueryState applies a state object first. Query params go either to a PagerDataSource setter
 * or to a public one-parameter SetQueryParams found by reflection and cached, after
 * ParamsConverter converts and validates them. Optional capabilities are found by interface tests
 * on the source.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.SessionState;

using Galbenia.Web.Script.UI;
using Newtonsoft.Json.Linq;
using Galbenia.Web.Common;

namespace Galbenia.Web.Script
{
    using ScriptData = System.Object;

    /// <summary>
    /// Instances are kept in session state under "pi_" plus the control id.
    /// </summary>
    [Serializable]
    internal class PagerInfo
    {
        private const string cMethodName = "SetQueryParams";
        private IPagerDataSource dataSource;
        private System.Reflection.MethodInfo setQueryParamsMethod;
        private System.Reflection.ParameterInfo setQueryParamsMethodParameter;

        internal IPagerDataSource DataSource
        {
            get { return this.dataSource; }
        }

        /// <summary>
        /// Starts at 1; RemoveSessionData lowers it, and removes the entry only once it is 1.
        /// </summary>
        public int CreatedCount = 1;

        /// <summary>
        /// Stamps the session id and pager id onto the data source; an empty id or null source
        /// throws ArgumentNullException.
        /// </summary>
        internal PagerInfo(HttpSessionState session, string pagerId, IPagerDataSource dataSource)
        {
            if (string.IsNullOrEmpty(pagerId)) throw new ArgumentNullException("pagerId");
            if (null == dataSource) throw new ArgumentNullException("dataSource");

            dataSource.SessionID = session.SessionID;
            dataSource.PagerId = pagerId;
            this.dataSource = dataSource;
        }

        internal object GetPagerData(IHashObject queryParams, DataOrder[] orders, DataFilter filter, int first, int count)
        {
            HttpContext httpContext = HttpContext.Current;
            if (null != httpContext)
            {
                // Reporting mode is set by a fixed user-agent marker or by __IsReporting=true in
                // the params. In the second case the params are dropped, so the call is not
                // treated as a new query.
                var isReporting = httpContext.Request.UserAgent.IndexOf("Indy Library", StringComparison.OrdinalIgnoreCase) >= 0;
                if (queryParams != null && queryParams.GetValue<bool>("__IsReporting", false))
                {
                    isReporting = true;
                    queryParams = null;
                }
                // IsReporting is only updated when an HttpContext exists; otherwise the source
                // keeps its earlier value.
                this.dataSource.IsReporting = isReporting;
            }
            // Non-null params mean a new query: RealRowItemCount is turned off for the fetch and
            // back on at the end.
            bool firstQuery = queryParams != null;
            if (firstQuery)
            {
                dataSource.RealRowItemCount = false;
                InvokeSetQueryParams(queryParams);
            }
            // Orders are applied only when supplied, but the filter always reaches filtering
            // sources, so a null filter clears it.
            if (orders != null && this.dataSource is IPagerDataSort)
            {
                ((IPagerDataSort)this.dataSource).SetOrders(orders);
            }
            if (this.dataSource is IPagerDataFilter)
            {
                ((IPagerDataFilter)this.dataSource).SetFilter(filter);
            }

            // Column expands are sent on a new query for expand-capable sources, and on every page
            // for IPagerDataColumnExpandOnEveryPage.
            bool hasColumnExpand = (firstQuery && (this.dataSource is IPagerDataColumnExpand || this.dataSource is IPagerDataColumnExpands))
                || this.dataSource is IPagerDataColumnExpandOnEveryPage;
            ScriptData rst = GetPagerData(first, count, hasColumnExpand, firstQuery);

            // 导出时，要求每次重新查询
            if (firstQuery && this.dataSource.IsReporting)
            {
                // Database sources may skip the cache drop after a reporting query by setting
                // NeedRequeryWhenReporting to false.
                if (!(this.dataSource is DbPagerDataSourceBase) || ((DbPagerDataSourceBase)this.dataSource).NeedRequeryWhenReporting)
                    this.dataSource.InvalidateCache();
            }
            dataSource.RealRowItemCount = true;
            return rst;
        }

        /// <summary>
        /// A non-null state needs an IPagerDataState source, else InvalidOperationException; a null
        /// state skips this step.
        /// </summary>
        internal object SetQueryState(object state, IHashObject queryParams, bool getData, int first, int count, DataFilter filter)
        {
            if (state != null)
            {
                IPagerDataState setStateSource = this.dataSource as IPagerDataState;
                if (setStateSource == null)
                {
                    throw new InvalidOperationException(this.dataSource.GetType().FullName + " 没有实现接口 IPagerDataState");
                }
                setStateSource.SetState(state);
            }
            bool hasColumnExpand = false;
            bool needQuery = false;
            // The column-expand and query-state flags come from __NeedColumnExpand and __NeedQuery
            // only when the state is an IHashObject; otherwise both stay false.
            if (state is IHashObject)
            {
                hasColumnExpand = queryParams != null && queryParams.GetValue<bool>("__NeedColumnExpand");
                needQuery = queryParams != null && queryParams.GetValue<bool>("__NeedQuery");
            }
            // The given filter is applied on filtering sources; passing none clears it.
            if (this.dataSource is IPagerDataFilter)
            {
                ((IPagerDataFilter)this.dataSource).SetFilter(filter);
            }
            // Params are applied after state and filter, so the source sees the new state when it
            // receives them.
            if (queryParams != null)
            {
                InvokeSetQueryParams(queryParams);
            }
            // Without getData the state is applied and null is returned without fetching.
            return getData ? GetPagerData(first, count, hasColumnExpand, needQuery) : null;
        }

        private ScriptData GetPagerData(int first, int count, bool hasColumnExpand, bool needQuery)
        {
            object itemList;
            int itemCount;
            // A non-negative count fetches that slice, e.g. first=40 and count=20. A negative
            // count ignores first: show-all sources get GetItemList(0,-1); others are counted
            // first and then fetched in full, e.g. GetItemList(0,135) for 135 rows.
            if (count >= 0)
            {
                itemList = this.dataSource.GetItemList(first, count);
                itemCount = this.dataSource.GetItemCount();
            }
            else
            {
                if (this.dataSource is IPagerDataSourceSupportsShowAll)
                {
                    itemList = this.dataSource.GetItemList(0, -1);
                    itemCount = this.dataSource.GetItemCount();
                }
                else
                {
                    itemCount = this.dataSource.GetItemCount();
                    itemList = this.dataSource.GetItemList(0, itemCount);
                }
            }
            // itemList and itemCount are always present; the other keys appear only when their
            // interface is implemented and, for column expands, page index and query state, when
            // there is a value to send.
            IHashObject rst = new HashObject();
            rst["itemList"] = itemList;
            rst["itemCount"] = itemCount;
            if (hasColumnExpand)
            {
                object data = GetDataSourceColumnExpands(this.dataSource);
                if (data != null)
                    rst["columnExpands"] = data;
            }
            if (this.dataSource is IPagerDataCellMerge)
            {
                rst["cellMergeItems"] = GetDataSourceCellMergeItems(this.dataSource);
            }
            if (needQuery&& this.dataSource is Ajax.IPagerDataSourceGetQueryState)
            {
                rst["queryState"] = (this.dataSource as Ajax.IPagerDataSourceGetQueryState).GetQueryState();
            }
            if (this.dataSource is Ajax.IPagerDataSourceGetPageIndex)
            {
                int pageIndex = (this.dataSource as Ajax.IPagerDataSourceGetPageIndex).GetPageIndex();
                if (pageIndex >= 0)
                {
                    rst["pageIndex"] = pageIndex;
                }
            }
            return rst;
        }

        /// <summary>
        /// Returns null for sources without cell-merge support.
        /// </summary>
        internal static object GetDataSourceCellMergeItems(object dataSource)
        {
            if (dataSource is IPagerDataCellMerge)
            {
                var collection = new CellMergeItemCollection();
                ((IPagerDataCellMerge)dataSource).AddCellMergeItems(collection);
                return collection.Data;
            }
            return null;
        }

        /// <summary>
        /// A single expand is returned as a one-element array only when it has a name, a list only
        /// when it is non-empty, and null otherwise. The single-expand interface is checked first
        /// and wins when both are implemented.
        /// </summary>
        internal static object GetDataSourceColumnExpands(object dataSource)
        {
            if (dataSource is IPagerDataColumnExpand)
            {
                ColumnExpandInfo expandInfo = new ColumnExpandInfo();
                ((IPagerDataColumnExpand)dataSource).ExpandColumn(expandInfo);
                if (!string.IsNullOrEmpty(expandInfo.Name))
                {
                    var item = new _ScriptColumnExpandInfo(expandInfo);
                    return new ScriptData[] { item };
                }
            }
            else if (dataSource is IPagerDataColumnExpands)
            {
                ColumnExpandInfoList expandInfos = new ColumnExpandInfoList();
                ((IPagerDataColumnExpands)dataSource).ExpandColumns(expandInfos);
                if (expandInfos.Count > 0)
                {
                    object[] rst = new object[expandInfos.Count];
                    for (int i = 0; i < expandInfos.Count; i++)
                    {
                        rst[i] = new _ScriptColumnExpandInfo(expandInfos[i]);
                    }
                    return rst;
                }
            }
            return null;
        }

        private void InvokeSetQueryParams(IHashObject queryParams)
        {
            // A new serializer is created for each call.
            var serializer = Ajax.JavaScriptSerializer.CreateInstance();
            if (this.dataSource is PagerDataSource)
            {
                var pds = (PagerDataSource)this.dataSource;
                // The converter named "queryParams" is set before the params, so the source
                // converts and validates under that name.
                pds.SetObjectConverter(new ParamsConverter(serializer, "queryParams"));
                pds.SetQueryParams(queryParams);
            }
            else
            {
                // The reflected method and its parameter are looked up once and cached; both error
                // paths throw, so neither value is used while null.
                if (this.setQueryParamsMethod == null)
                {
                    Type type = this.dataSource.GetType();
                    var method = type.GetMethod(cMethodName);
                    if (method == null)
                    {
                        ThrowErrorFormat("要求有public方法“{0}”", cMethodName);
                    }
                    var parameters = method.GetParameters();
                    if (parameters.Length != 1)
                    {
                        ThrowErrorFormat("的方法“{0}”参数个数要求是 1，现在是 {1}", cMethodName, parameters.Length);
                    }
                    this.setQueryParamsMethodParameter = parameters[0];
                    this.setQueryParamsMethod = method;
                }
                // Params are converted to the method's declared parameter type and validated under
                // that parameter's name.
                var param = new ParamsConverter(serializer, this.setQueryParamsMethodParameter.Name).ConvertObjectToType(queryParams, this.setQueryParamsMethodParameter.ParameterType);
                object[] args = new object[] { param };
                try
                {
                    this.setQueryParamsMethod.Invoke(this.dataSource, args);
                }
                catch (Exception ex)
                {
                    // Reflection wraps the target's exception, so the inner one is rethrown to let
                    // callers see the data source's own error.
                    throw ex.InnerException != null ? ex.InnerException : ex;
                }
            }
        }

        internal object GetPagerSummary()
        {
            // Summary support is required. The internal-summary and calculation steps then work on
            // the same collection, after the basic summary items are added.
            if (!(this.dataSource is IPagerDataSummary))
            {
                ThrowErrorFormat("没有实现 IPagerDataSummary 接口");
            }
            var collection = new SummaryItemCollection();
            ((IPagerDataSummary)this.dataSource).AddSummaryItems(collection);
            if (this.dataSource is IPagerDataInternalSummary)
            {
                ((IPagerDataInternalSummary)this.dataSource).AddSummaryItems(collection);
            }
            if (this.dataSource is IPagerDataCalcSummary)
            {
                ((IPagerDataCalcSummary)this.dataSource).CalcSummaryItems(collection);
            }
            return collection.Data;
        }

        internal int GetRealPagerSize()
        {
            // Forces a real row count, where GetPagerData turns this flag off during a new query.
            this.dataSource.RealRowItemCount = true;
            return this.dataSource.GetItemCount();
        }

        private void ThrowErrorFormat(string format, params object[] args)
        {
            ThrowError(string.Format(format, args));
        }

        private void ThrowError(string error)
        {
            // Every error names the data source's full type name, followed by the specific
            // message.
            throw new Exception("分页数据源“" + this.dataSource.GetType().FullName + "”" + error);
        }

        internal ScriptData GetPagerPreloadItems(string fields)
        {
            // Preloaded items exist only for database-backed pager sources.
            if (!(this.dataSource is DbPagerDataSourceBase))
            {
                ThrowErrorFormat("必须是 DbPagerDataSource 类型");
            }
            return ((DbPagerDataSource)this.dataSource).GetPreloadItems(fields);
        }
    }

    /// <summary>
    /// Client-side shape of one column expand. The lists are the same instances held by the
    /// source's ColumnExpandInfo.
    /// </summary>
    public sealed class _ScriptColumnExpandInfo
    {
        public string name;
        public IList<string> captions;
        public IList<string> dataFields;
        public IList<string> reportFields;

        internal _ScriptColumnExpandInfo(ColumnExpandInfo info)
        {
            // The single-expand path has already filtered out unnamed entries, but an unnamed
            // entry in a multi-expand list throws here.
            if (string.IsNullOrEmpty(info.Name))
            {
                throw new ArgumentException("列展开的接口实现中要求提供 Name 值");
            }
            this.name = info.Name;
            this.captions = info.Captions;
            this.dataFields = info.DataFields;
            this.reportFields = info.ReportFields;
        }
    }
}
