/*
 * Holds the hash of values returned to a client page and converts special values assigned through
 * its indexer. Pager, chart and scheduler data sources are stored in the session under "$" + form
 * id + "$" + value name, and the client gets a descriptor instead, with that key and the first
 * data. The conversion needs Init to have supplied the session, a form id and client info that
 * contains an entry for the same name, or it throws. Init also takes page parameters from the
 * client's __Params entry.
 */
using System;
using System.Web.SessionState;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;

namespace Galbenia.Web.Ajax
{
    /// <summary>
    /// ServerContext 的摘要说明。
    /// </summary>
    public sealed class ServerContext
    {
        /// <summary>
        /// Key for grid configs loaded by PageService. GetServerPagerInfo reads them back from data
        /// by this key.
        /// </summary>
        internal const string GridsKey = "__Grids";
        internal const string GridInfosKey = "__GridInfos";
        /// <summary>
        /// Everything assigned through the indexer lands here, and PageService returns this hash to
        /// the client.
        /// </summary>
        private Script.IHashObject data = new HashObject();
        private HttpSessionState session;
        private string formId;
        private Script.IHashObject clientInfo;
        /// <summary>
        /// Starts as an empty hash. Init replaces it only when the client sends __Params, so an
        /// Init without __Params keeps the previous value.
        /// </summary>
        private Script.IHashObject pageParms = new HashObject();

        internal ServerContext()
        {
        }

        internal Script.IHashObject Data
        {
            get { return data; }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="context"></param>
        public void MemberwiseClone(ServerContext context)
        {
            // The target gets the same data and pageParms references, so later writes through
            // either context show up in both.
            context.Init(this.session, this.formId, this.clientInfo);
            context.pageParms = this.pageParms;
            context.data = this.data;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public object this[string key]
        {
            get
            {
                return data[key];
            }
            set
            {
                // A data source is replaced by its descriptor before storing, so reading the same
                // key returns the descriptor and not the data source. Values of any other type are
                // stored as they are.
                if (value is IPagerDataSource)
                {
                    value = GetServerPagerInfo(key, (IPagerDataSource)value);
                }
                else if (value is ChartDataSourceBase)
                {
                    value = GetServerChartDataSourceInfo(key, (ChartDataSourceBase)value);
                }
                else if (value is ISchedulerDatasource)
                {
                    value = GetServerSchedulerDataSourceInfo(key, (ISchedulerDatasource)value);
                }
                data[key] = value;
            }
        }

        internal Script.IHashObject PageParms
        {
            get { return pageParms; }
        }

        internal void Init(HttpSessionState session, string formId, Script.IHashObject clientInfo)
        {
            this.session = session;
            this.formId = formId;
            this.clientInfo = clientInfo;
            // __Params must hold a hash, or the cast throws.
            if (clientInfo != null && clientInfo.ContainsKey("__Params"))
            {
                this.pageParms = (IHashObject)clientInfo["__Params"];
            }
        }

        private void CheckClientInfo(string name)
        {
            // Throws when the form id is empty, no client info was given, or the client sent no
            // entry under this name.
            if (string.IsNullOrEmpty(formId) || clientInfo == null || !clientInfo.ContainsKey(name))
            {
                throw new InvalidOperationException("客户端没有提供信息 " + name);
            }
        }

        private object GetServerChartDataSourceInfo(string name, ChartDataSourceBase dataSource)
        {
            CheckClientInfo(name);
            // For example, form id "F1" and name "Chart1" give the session key "$F1$Chart1", and
            // the client receives it as ChartId.
            string key = '$' + formId + '$' + name;
            session[key] = dataSource;

            Script.IHashObject result = new HashObject();
            result["ChartId"] = key;
            // ChartData is included only when the data source has at least one chart item.
            if (dataSource.ChartItems.Count > 0)
            {
                result["ChartData"] = SilverlightUI.GetChartData(dataSource);
            }
            return result;
        }

        private object GetServerSchedulerDataSourceInfo(string name, ISchedulerDatasource dataSource)
        {
            CheckClientInfo(name);
            string key = '$' + formId + '$' + name;
            session[key] = dataSource;

            Script.IHashObject result = new HashObject();
            result["SchedulerId"] = key;
            Script.IHashObject schedulerInfo = (Script.IHashObject)clientInfo[name];
            // The client entry must hold BeginDateTime and EndDateTime as DateTime values, since
            // both are cast directly. They set the range of schedule data returned.
            result["SchedulerData"] = Scheduler.GetScheduleData(dataSource, (DateTime)schedulerInfo["BeginDateTime"], (DateTime)schedulerInfo["EndDateTime"]);
            return result;
        }

        /// <summary>
        /// Traced example: "/app/Ctrl/Ctrl.Sales.Order.ajax/GetData" loses ".ajax" and splits into
        /// five segments. "Ctrl.Sales.Order" becomes "Ctrl/Sales/Order.gspx", cutting "Ctrl" leaves
        /// "/Sales/Order.gspx", and the fourth-from-last segment gives "/app/Sales/Order.gspx". The
        /// path needs at least three segments.
        /// </summary>
        private static string GetPageUrl(string methodUrl)
        {
            methodUrl = methodUrl.Replace(".ajax", string.Empty);
            string[] strs = methodUrl.Split('/');
            int count = strs.Length;
            string pageUrl = strs[count - 2].Replace('.', '/') + ".gspx";
            string ctrlPath = strs[count - 3];
            pageUrl = pageUrl.Substring(ctrlPath.Length);
            if (count >= 5)
            {
                pageUrl = '/' + strs[count - 4] + pageUrl;
            }
            return pageUrl;
        }

        private object GetServerPagerInfo(string name, IPagerDataSource dataSource)
        {
            CheckClientInfo(name);

            string pagerId = '$' + formId + '$' + name;
            dataSource.PageUrl = GetPageUrl(System.Web.HttpContext.Current.Request.Path);
            // The PagerInfo is stored under "pi_" plus the pager id. The cache is invalidated so
            // that this request reads fresh data.
            session["pi_" + pagerId] = new PagerInfo(session, pagerId, dataSource);
            SessionCacheManager.SetCacheInitializing();

            dataSource.InvalidateCache();

            const string PageSizeName = "PageSize";

            IHashObject pagerInfo = (IHashObject)clientInfo[name];
            // PageSize and ShowAll are required in the client's entry. A loaded grid config that
            // has its own PageSize overrides the client's value, falling back to 1.
            int pageSize = (int)pagerInfo[PageSizeName];
            if (dataSource is IPagerDataSourceGridConfig)
            {
                string configGUID = pagerInfo.GetValue<string>("ConfigGUID");
                GridConfigData gridConfig = null;
                Script.IHashObject gridInfo = null;
                if (configGUID != null)
                {
                    Script.IHashObject grids = data.GetValue<Script.IHashObject>(GridsKey);
                    if (grids !=null)
                    {
                        gridConfig = grids.GetValue<GridConfigData>(configGUID);
                        if (gridConfig != null && gridConfig.ContainsKey(PageSizeName))
                        {
                            pageSize = gridConfig.GetValue<int>(PageSizeName,1);
                        }
                    }
                    Script.IHashObject gridInfos = clientInfo.GetValue<Script.IHashObject>(GridInfosKey);
                    if (gridInfos != null)
                    {
                        gridInfo = gridInfos.GetValue<Script.IHashObject>(configGUID);
                    }
                }
                ((IPagerDataSourceGridConfig)dataSource).DoGridConfig(gridInfo, gridConfig);
            }

            bool showAll = (bool)pagerInfo["ShowAll"];

            Script.IHashObject defaultOrder = pagerInfo.ContainsKey("DefaultOrder") ? (Script.IHashObject)pagerInfo["DefaultOrder"] : null;
            if (defaultOrder != null && dataSource is IPagerDataSort)
            {
                // Only one sort column is applied: the client's DefaultOrder field and direction.
                DataOrder[] orders = new DataOrder[] { new DataOrder((string)defaultOrder["DataField"], (bool)defaultOrder["Ascending"]) };
                ((IPagerDataSort)dataSource).SetOrders(orders);
            }

            Script.IHashObject pagerResult = new HashObject();
            pagerResult["PagerId"] = pagerId;
            // This check runs after the PagerInfo was already put in the session, so a failing
            // data source still leaves that entry behind.
            if (!(dataSource is IPagerDataSourceGetQueryParams))
            {
                throw new ScriptException(dataSource.GetType().Name + " 没实现 IPagerDataSourceGetQueryParams");
            }
            object queryParams = ((IPagerDataSourceGetQueryParams)dataSource).GetQueryParams();

            object beforeChangeFieldValue = null;
            string parentFieldName = "";
            bool isKeepPageSelectorState = false;
            // Saved selector state is restored only for hash query params without ShowAll, when
            // the client sends __BaseInfoTypeName and has not searched (__HasSearched counts as
            // true when absent). The saved entry must have been stored with the current page size.
            if (queryParams is IHashObject && !showAll && clientInfo.ContainsKey("__BaseInfoTypeName") && !clientInfo.GetValue<bool>("__HasSearched", true))
            {
                string key = string.Format("{0}.{1}", clientInfo["__BaseInfoTypeName"], GetPageElementId(dataSource.PageUrl));
                string configKey = key.GetHashCode().ToString();
                Script.IHashObject cache = SelectorConfig.LoadData(configKey);
                IHashObject query = (IHashObject)queryParams;
                if (cache != null && cache.GetValue<int>("pageSize", -1) == pageSize)
                {
                    isKeepPageSelectorState = true;
                    parentFieldName = cache.GetValue<string>("parentField");
                    if (!string.IsNullOrEmpty(parentFieldName))
                    {
                        beforeChangeFieldValue = query[parentFieldName];
                        // The parent field is set to the saved parid for the first fill, and its
                        // old value is kept so it can be put back below.
                        query[parentFieldName] = cache.GetValue<string>("parid");
                    }

                    pagerResult["PageIndex"] = cache.GetValue<string>("pageIndex");
                    pagerResult["SelectIndex"] = cache.GetValue<string>("selectIndex");
                    pagerResult["LayerinfoList"] = cache["layerinfoList"];
                }
            }
            if (queryParams != null)
            {
                pagerResult["QueryParams"] = queryParams;
            }
            if (dataSource is IPagerDataSourceGetSettings)
            {
                pagerResult["Settings"] = ((IPagerDataSourceGetSettings)dataSource).GetSettings();
            }

            // A page size of 0 or less returns no data. A data source type marked DelayQuery gets
            // only the DelayQuery flag.
            if (pageSize > 0)
            {
                if (!dataSource.GetType().IsDefined(typeof(DelayQueryAttribute), true))
                {
                    FillPagerInfo(dataSource, pageSize, showAll, pagerResult);
                    if (!showAll)
                    {
                        int itemCount = Convert.ToInt32(pagerResult["ItemCount"]);
                        bool resetState = false;
                        // Example: pageSize 20, PageIndex 2 and SelectIndex 5 need at least
                        // 20*2+5+1 = 46 items. With 30 items, the client is sent back to the first
                        // page and row, and the cache is invalidated.
                        if (itemCount < pageSize * pagerResult.GetValue<int>("PageIndex", 0) + pagerResult.GetValue<int>("SelectIndex", 0) + 1)//是为了解决在D2000多数据库中  刷新页面 数据库数据被人为更改了（如删除）后 PageIndex 和 SelectIndex 还是 设置数据库更改前的数据值 导致刷新后 明细显示明细第一条
                        {
                           
                            pagerResult["PageIndex"] = 0;
                            pagerResult["SelectIndex"] = 0;
                            pagerResult["LayerinfoList"] = new HashObjectList();

                            dataSource.InvalidateCache();
                            resetState = true;
                        }
                        else
                        {
                            // For a restored non-zero page, FirstPageData is replaced by that
                            // page. For example, PageIndex 2 with page size 20 reads 20 items from
                            // offset 40.
                            if (pagerResult.GetValue<int>("PageIndex", 0) * pageSize != 0)
                            {
                                pagerResult["FirstPageData"] = dataSource.GetItemList(pagerResult.GetValue<int>("PageIndex", 0) * pageSize, pageSize);
                            }
                            if (dataSource is IPagerDataSourceGetPageIndex)
                            {
                                int newPageIndex = ((IPagerDataSourceGetPageIndex)dataSource).GetPageIndex();
                                // A page index supplied by the data source overrides the restored
                                // one unless it is negative.
                                if (newPageIndex >= 0)
                                {
                                    pagerResult["PageIndex"] = newPageIndex;
                                }
                            }
                        }
                        // After a restore that kept its state, the original parent value is put
                        // back and the cache invalidated when a parent field was used. The refill
                        // then overwrites FirstPageData and ItemCount from offset 0 and clears the
                        // layer list.
                        if (itemCount != 0 && !resetState && isKeepPageSelectorState)
                        {
                            if (queryParams is IHashObject && !string.IsNullOrEmpty(parentFieldName))
                            {
                                ((IHashObject)queryParams)[parentFieldName] = beforeChangeFieldValue;
                                dataSource.InvalidateCache();
                            }

                            FillPagerInfo(dataSource, pageSize, showAll, pagerResult);
                            pagerResult["LayerinfoList"] = new HashObjectList();
                        }
                    }
                }
                else
                {
                    pagerResult["DelayQuery"] = true;
                }
            }
            if (!(dataSource is IMemoryPagerDataSource) || !((IMemoryPagerDataSource)dataSource).GetIsMemoryPager())
            {
                // Set unless the data source reports itself as a memory pager.
                pagerResult["IsNotMemoryPager"] = true;
            }
            return pagerResult;
        }

        private static string GetPageElementId(string str)
        {
            // At the site root, the first character and the last twelve are dropped and slashes
            // become dots. Under a virtual application path, everything up to the last occurrence
            // of that path is cut first.
            if (string.IsNullOrEmpty(System.Web.HttpContext.Current.Request.ApplicationPath) || System.Web.HttpContext.Current.Request.ApplicationPath == "/")
            {
                return str.Substring(1, str.Length - 13).Replace('/', '.');
            }
            else
            {
                str = str.Substring(str.LastIndexOf(System.Web.HttpContext.Current.Request.ApplicationPath) + System.Web.HttpContext.Current.Request.ApplicationPath.Length);
                return str.Substring(1, str.Length - 13).Replace('/', '.');
            }
        }

        private static void FillPagerInfo(IPagerDataSource dataSource, int pageSize, bool showAll, IHashObject info)
        {
            int size = pageSize;
            int itemCount = -1;
            // With ShowAll, a source that supports it is asked for size -1, and any other source
            // is counted first and asked for that many items.
            if (showAll)
            {
                if (dataSource is IPagerDataSourceSupportsShowAll)
                {
                    size = -1;
                }
                else
                {
                    itemCount = dataSource.GetItemCount();
                    size = itemCount;
                }
            }
            info["FirstPageData"] = dataSource.GetItemList(0, size);
            // The count is queried here only if ShowAll did not already query it, so each call
            // counts once.
            if (itemCount < 0)
            {
                itemCount = dataSource.GetItemCount();
            }
            info["ItemCount"] = itemCount;
            // ColumnExpands and CellMergeItems are added only when the helper returns a non-null
            // value.
            object columnExpands = PagerInfo.GetDataSourceColumnExpands(dataSource);
            if (columnExpands != null)
            {
                info["ColumnExpands"] = columnExpands;
            }
            object cellMergeItems = PagerInfo.GetDataSourceCellMergeItems(dataSource);
            if (cellMergeItems != null)
            {
                info["CellMergeItems"] = cellMergeItems;
            }
            if (dataSource is IPagerDataSourceGetQueryState)
            {
                info["QueryState"] = ((IPagerDataSourceGetQueryState)dataSource).GetQueryState();
            }
        }
    }
}
