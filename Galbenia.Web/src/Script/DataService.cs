/*
 * Exposes pager, configuration and report operations as web methods for client script. Each pager
 * call looks up the session-held PagerInfo by pager id and, when the log module runs, records
 * request details on the current log item. It then converts the client's order and filter shapes
 * into DataOrder and DataFilter and delegates to PagerInfo. RemoveSessionData releases per-control
 * state: plain session entries, cached table info and pager infos. For a pager registered more
 * than once, it only lowers the count. The config save methods forward straight to their static
 * config stores.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Linq;
using System.Runtime.Remoting;
using System.Web;
using System.Web.SessionState;
using Galbenia.Web.Ajax;
using Galbenia.Web.Common;
using Galbenia.Web.Script.Internal;
using Galbenia.Web.Script.UI;

namespace Galbenia.Web.Script
{
    /// <summary>
    /// 服务端数据处理类。
    /// </summary>
    public class DataService : WebService
    {
        /// <summary>
        /// Every pager web method goes through this lookup by current session and pager id.
        /// </summary>
        private PagerInfo GetPagerInfo(string pagerId)
        {
            return Controller.GetPagerInfo(Session, pagerId);
        }

        /// <summary>
        /// The session is writable here because entries are removed and rewritten.
        /// </summary>
        [WebMethod(ReadOnlySession = false)]
        public int RemoveSessionData(string[] controlIds)
        {
            HttpSessionState session = Session;
            // Returns -1 without a session or id array; otherwise 1, even if nothing was found to
            // remove.
            if (session == null || controlIds == null)
            {
                return -1;
            }

            foreach (string controlId in controlIds)
            {
                // A control stored directly under its own id is removed, and none of its table or
                // pager state is touched.
                if (session[controlId] != null)
                {
                    session.Remove(controlId);
                    continue;
                }
                // Table info is keyed by session id, an underscore and control id, e.g.
                // "abc123_grid1".
                DataTableCache.RemoveTableInfo(session, session.SessionID + "_" + controlId);
                string sessionKey = "pi_" + controlId;
                PagerInfo pagerInfo = (PagerInfo)session[sessionKey];
                if (pagerInfo != null)
                {
                    // CreatedCount tracks how many times the pager was registered: 2 becomes 1 and
                    // the entry is written back and kept; only the last holder gets its cache
                    // invalidated and its entry removed.
                    if (pagerInfo.CreatedCount > 1)
                    {
                        pagerInfo.CreatedCount--;
                        session[sessionKey] = pagerInfo;
                        continue;
                    }
                    pagerInfo.DataSource.InvalidateCache();
                }
                else
                {
                    // A missing pager info is only logged; the key removal below still runs.
                    this.HandleLostPageInfo(session, controlId, sessionKey);
                }
                session.Remove(sessionKey);
            }
            return 1;
        }

        /// <summary>
        /// The warning carries the client IP when a request exists, the session id, the missing key
        /// and the session's item count. It also notes when an entry for the control was cleared
        /// from the HttpContext cache.
        /// </summary>
        private void HandleLostPageInfo(HttpSessionState session, string controlId, string key)
        {
            string prefix = null;
            if (HttpContext.Request != null)
            {
                prefix = WebUtils.GetIP() + " ";
            }
            string removedMessage = null;
            if (SessionCacheManager.RemoveFromHttpContextCache(session.SessionID, controlId))
            {
                removedMessage = "，已移除HttpContextCache中的项";
            }
            Logging.Log.WarnFormat("{0}{1} PagerInfo已丢失：{2}，会话中项目数={3}{4}", prefix, session.SessionID, key, session.Count, removedMessage);
        }

        [WebMethod(ReadOnlySession = false)]
        public object GetPagerData(string pagerId, HashObject queryParams, _ScriptDataOrder[] orders, _ScriptDataFilter filter, int first, int count)
        {
            PagerInfo pagerInfo = this.GetPagerInfo(pagerId);
            var scriptDataOrders = _ScriptDataOrder.ToDataOrders(orders);
            // Request type 10 marks a call carrying query params, which starts a new query; 11
            // marks plain paging.
            this.InitLogItem(pagerInfo, (queryParams != null) ? 10 : 11, queryParams, first, count, scriptDataOrders);
            return pagerInfo.GetPagerData(queryParams, scriptDataOrders, _ScriptDataFilter.ToDataFilter(filter), first, count);
        }

        /// <summary>
        /// Fills the current request's log item and does nothing when logging has not started or
        /// the context has no item.
        /// </summary>
        private void InitLogItem(PagerInfo pagerInfo, int requestType, HashObject queryParams, int first, int count, DataOrder[] orders)
        {
            if (!LogQueue.LogModuleStarted)
                return;
            LogItem logItem = LogQueue.GetLogItem(HttpContext);
            if (logItem == null)
                return;
            logItem.Url = pagerInfo.DataSource.PageUrl;
            logItem.RequestType = requestType;
            // Params text is the formatted query params, or for type 11 e.g. "First=20,Count=10",
            // or else just "GetPagerData".
            if (queryParams != null && queryParams.Count > 0)
            {
                logItem.Params = InternalUtils.FormatPageParams(queryParams);
            }
            else if (requestType == 11)
            {
                logItem.Params = string.Format("First={0},Count={1}", first, count);
            }
            else
            {
                logItem.Params = "GetPagerData";
            }
            // Any sort order turns the request type into 12 and appends the order clause, e.g.
            // "First=20,Count=10,Orders=...".
            if (orders == null || orders.Length < 1)
                return;
            logItem.RequestType = 12;
            logItem.Params = logItem.Params + ",Orders=" + CustomDbPagerDataSource.GetOrderClause(true, orders, (IDictionary<string, string>)null);
        }

        /// <summary>
        /// 获取列表查询数据
        /// </summary>
        /// <param name="pagerId"></param>
        /// <param name="queryParams"></param>
        /// <param name="orders"></param>
        /// <param name="filter"></param>
        /// <param name="first"></param>
        /// <param name="count"></param>
        /// <param name="isFirst"></param>
        /// <returns></returns>
        [WebMethod(ReadOnlySession = false)]
        public object GetPagerDataEx(string pagerId, HashObject queryParams, _ScriptDataOrder[] orders, _ScriptDataFilter filter, int first, int count, bool isFirst)
        {
            // Only the first call of a sequence marks the session cache as initializing; the rest
            // matches GetPagerData.
            if (isFirst)
            {
                SessionCacheManager.SetCacheInitializing();
            }
            PagerInfo pagerInfo = this.GetPagerInfo(pagerId);
            var scriptDataOrders = _ScriptDataOrder.ToDataOrders(orders);
            this.InitLogItem(pagerInfo, (queryParams != null) ? 10 : 11, queryParams, first, count, scriptDataOrders);
            return pagerInfo.GetPagerData(queryParams, scriptDataOrders, _ScriptDataFilter.ToDataFilter(filter), first, count);
        }

        /// <summary>
        /// 刷新部分数据
        /// </summary>
        /// <param name="pagerId"></param>
        /// <param name="first"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        [WebMethod(ReadOnlySession = false)]
        public object GetPartialPagerData(string pagerId, HashObject items, int first, int count)
        {
            // Logged as type 20 with no params; only PagerDataSource types can refresh part of
            // their data.
            PagerInfo pagerInfo = this.GetPagerInfo(pagerId);
            this.InitLogItem(pagerInfo, 20, null, 0, 0, null);
            PagerDataSource pagerDataSource = null;
            if (!(pagerInfo.DataSource is PagerDataSource))
                throw new Exception("pagerInfo.DataSource必须实现PagerDataSource类");
            pagerDataSource = (PagerDataSource)pagerInfo.DataSource;
            // The partial-refresh flag and the items to refresh stay set while the item list is
            // fetched.
            pagerDataSource.IsPartialRefresh = true;
            pagerDataSource.RefreshItems = items;
            try
            {
                if (pagerDataSource is DbPagerDataSourceBase)
                {
                    // Database-backed sources drop their cache so the refreshed rows are read
                    // again.
                    pagerDataSource.InvalidateCache();
                }
                IHashObject newItems = new HashObject();
                // Index 0 with count -1 asks for the whole list, returned under the key
                // "itemList".
                newItems["itemList"] = pagerDataSource.GetItemList(0, -1);
                return newItems;

            }
            finally
            {
                // The partial-refresh flag is cleared even when fetching throws; RefreshItems
                // keeps its value.
                if (pagerDataSource != null)
                {
                    pagerDataSource.IsPartialRefresh = false;
                }
            }
        }

        /// <summary>
        /// Sets the state of the pager query.
        /// </summary>
        /// <param name="pagerId">The pager id.</param>
        /// <param name="state">The state.</param>
        /// <param name="params">The params.</param>
        /// <param name="getData">if set to <c>true</c> [get data].</param>
        /// <param name="first">The first.</param>
        /// <param name="count">The count.</param>
        /// <returns></returns>
        [WebMethod(ReadOnlySession = false)]
        public object SetQueryState(string pagerId, object state, HashObject queryParams, bool getData, int first, int count, _ScriptDataFilter filter)
        {
            PagerInfo pagerInfo = GetPagerInfo(pagerId);
            // Logged as type 13 without sort orders.
            this.InitLogItem(pagerInfo, 13, queryParams, first, count, null);
            return pagerInfo.SetQueryState(state, queryParams, getData, first, count, _ScriptDataFilter.ToDataFilter(filter));
        }

        /// <summary>
        /// 获取列表数据汇总
        /// </summary>
        /// <param name="pagerId">控件ID</param>
        /// <returns></returns>
        [WebMethod(ReadOnlySession = true)]
        public object GetPagerSummary(string pagerId)
        {
            PagerInfo pagerInfo = GetPagerInfo(pagerId);
            // Logged as type 12, the same code used for paging requests with sort orders.
            this.InitLogItem(pagerInfo, 12, null, 0, 0, null);
            return pagerInfo.GetPagerSummary();
        }

        /// <summary>
        /// 获取列表真实行数
        /// </summary>
        /// <param name="pagerId"></param>
        /// <returns></returns>
        [WebMethod(ReadOnlySession = false)]
        public object GetRealPagerSize(string pagerId)
        {
            PagerInfo pagerInfo = GetPagerInfo(pagerId);
            // Logged as type 99.
            this.InitLogItem(pagerInfo, 99, null, 0, 0, null);
            return pagerInfo.GetRealPagerSize();
        }

        /// <summary>
        /// 获取列表预览项
        /// </summary>
        /// <param name="pagerId"></param>
        /// <returns></returns>
        [WebMethod(ReadOnlySession = false)]
        public object GetPagerPreloadItems(string pagerId, string fields)
        {
            PagerInfo pagerInfo = GetPagerInfo(pagerId);
            // Logged as type 100.
            this.InitLogItem(pagerInfo, 100, null, 0, 0, null);
            return pagerInfo.GetPagerPreloadItems(fields);
        }

        /// <summary>
        /// The save methods only forward to static config stores and never write the session, so a
        /// read-only session suffices.
        /// </summary>
        [WebMethod(ReadOnlySession = true)]
        public void SaveFormConfig(string formId, HashObject data)
        {
            FormConfig.SaveData(formId, data);
        }

        [WebMethod(ReadOnlySession = true)]
        public void SaveGridConfig(string gridId, GridConfigData data)
        {
            GridConfig.SaveData(gridId, data);
        }

        [WebMethod(ReadOnlySession = true)]
        public void SavePanelConfig(string panelId, HashObject data)
        {
            PanelConfig.SaveData(panelId, data);
        }

        [WebMethod(ReadOnlySession = true)]
        public void SaveMenuConfig(string menuId, HashObject data)
        {
            MenuConfig.SaveData(menuId, data);
        }


        [WebMethod(ReadOnlySession = true)]
        public void SaveCorrelativeActionConfig(HashObject data)
        {
            CorrelativeActionConfig.SaveData(data);
        }

        [WebMethod(ReadOnlySession = true)]
        public void SaveSelectorConfig(HashObject data)
        {
            SelectorConfig.SaveData(data);
        }

        [WebMethod(ReadOnlySession = true)]
        public void RemoveSelectorConfig(string elementId)
        {
            SelectorConfig.RemoveData(elementId);
        }

        [WebMethod(ReadOnlySession = true)]
        public object GetReportInitData()
        {
            return Actions.Report.GetInitData(this.Session);
        }

        [WebMethod(ReadOnlySession = true)]
        public PrintInfo GetCloundPrintInfo(string reportName)
        {
            // Returns null when no cloud print handler has been registered.
            if (CloundPrinter.PrinterWebHandler == null)
                return null;
            return CloundPrinter.PrinterWebHandler.GetPrintInfo(reportName);
        }

        /// <summary>
        /// Client-side shape of one sort order: a field name and a direction.
        /// </summary>
        public sealed class _ScriptDataOrder
        {
            public string dataField;
            public bool ascending;

            /// <summary>
            /// A null array gives null; otherwise it yields one DataOrder per element, in the same
            /// order.
            /// </summary>
            internal static DataOrder[] ToDataOrders(_ScriptDataOrder[] orders)
            {
                if (orders == null)
                {
                    return null;
                }
                DataOrder[] rst = new DataOrder[orders.Length];
                for (int i = 0; i < orders.Length; i++)
                {
                    _ScriptDataOrder order = orders[i];
                    rst[i] = new DataOrder(order.dataField, order.ascending);
                }
                return rst;
            }
        }

        /// <summary>
        /// Client-side shape of a filter: its items plus an append flag passed through unchanged.
        /// </summary>
        public sealed class _ScriptDataFilter
        {
            public _ScriptDataFilterItem[] items;
            public bool append;

            public sealed class _ScriptDataFilterItem
            {
                public string dataField;
                public string value;
                public string value1 = null;
                public string value2 = null;
                public DataFilterType type;
                public IList nullFieldList;
                public IList notNullFieldList;
            }

            /// <summary>
            /// A null filter gives null; a filter with no item array still becomes a DataFilter,
            /// with null items and the given append flag.
            /// </summary>
            internal static DataFilter ToDataFilter(_ScriptDataFilter filter)
            {

                if (filter == null)
                {
                    return null;
                }
                DataFilterItem[] items = null;
                if (filter.items != null)
                {
                    items = new DataFilterItem[filter.items.Length];
                    for (int i = 0; i < items.Length; i++)
                    {
                        _ScriptDataFilterItem item = filter.items[i];
                        items[i] = new DataFilterItem(item.dataField, item.value, item.type, item.value1, item.value2, item.nullFieldList, item.notNullFieldList);
                    }
                }
                return new DataFilter(items, filter.append);
            }
        }
    }
}
