/*
 * Base state for a paged data source. Subclasses supply the item count and one page of items. This
 * class holds the sort orders, filter and page identity set by the caller, plus the subtotal
 * grouping read from query parameters. Fields marked NonSerialized are lost when the object is
 * serialized and must be set again: the object converter, reporting flag, refresh items and the
 * group and subtotal lists. Orders, filter and the session, pager and page identifiers are kept.
 * ConvertToType needs SetObjectConverter to have been called first.
 */
namespace Galbenia.Web.Script
{
    using System;
    using System.Collections.Generic;

    [Serializable]
    public abstract class PagerDataSource : IPagerDataSource, IPagerDataSummary, IPagerDataSort, IPagerDataFilter
    {
        [NonSerialized]
        private IObjectConverter objectConverter;
        [NonSerialized]
        private bool isReporting;
        [NonSerialized]
        public IHashObject RefreshItems;
        [NonSerialized]
        public bool IsPartialRefresh;
        private DataOrder[] orders;
        private DataFilter filter;
        private string sessionID;
        private string pagerId;
        private string pageUrl;

        public abstract int GetItemCount();
        /// <summary>
        /// SqlPagerDataSourceBase treats first as the number of rows to skip and count as the page
        /// size, with a negative count meaning all rows.
        /// </summary>
        public abstract object GetItemList(int first, int count);

        /// <summary>
        /// 插入摘要数据。
        /// </summary>
        public virtual void AddSummaryItems(SummaryItemCollection items)
        {
        }

        /// <summary>
        /// Does nothing here. SqlPagerDataSourceBase overrides it to drop its cached count and
        /// sums.
        /// </summary>
        public virtual void InvalidateCache()
        {
        }

        [NonSerialized]
        protected internal List<string> groupFields = null;
        [NonSerialized]
        protected internal List<string> subtotalFields = null;

        /// <summary>
        /// Subtotal keys are read only when __sbutotalModel is present. The state and both field
        /// lists change only when __subtotalFields and __groupFields are present as well. A true
        /// __cancel then sets the state back to Normal after the lists are read. A null queryParams
        /// throws on the first lookup.
        /// </summary>
        public virtual void SetQueryParams(IHashObject queryParams)
        {
            if (queryParams.ContainsKey("__sbutotalModel"))
            {
                if (queryParams.ContainsKey("__subtotalFields") && queryParams.ContainsKey("__groupFields"))
                {
                    this.PagerDataSourceState = queryParams.GetValue<PagerDataSourceState>("__sbutotalModel");
                    subtotalFields = GetFields(queryParams, "__subtotalFields");
                    groupFields = GetFields(queryParams, "__groupFields");
                }
                if (queryParams.ContainsKey("__cancel")
                    && queryParams.GetValue<bool>("__cancel", false))
                {
                    CancelSubtotal();
                }
            }
        }
        protected internal virtual void CancelSubtotal()
        {
            this.PagerDataSourceState = PagerDataSourceState.Normal;
        }
        /// <summary>
        /// Expects the value under the key to be an object array and stores each element's
        /// ToString(). A null element throws.
        /// </summary>
        private List<string> GetFields(IHashObject queryParams, string fields)
        {
            object[] objs = queryParams.GetValue<object[]>(fields);
            List<string> list = new List<string>();
            foreach (object sub in objs)
            {
                list.Add(sub.ToString());
            }
            return list;
        }

        internal void SetObjectConverter(IObjectConverter objectConverter)
        {
            this.objectConverter = objectConverter;
        }
        public virtual void SetOrders(DataOrder[] orders)
        {
            this.orders = orders;
        }
        public virtual void SetFilter(DataFilter filter)
        {
            this.filter = filter;
        }

        /// <summary>
        /// Delegates to the converter given to SetObjectConverter. That field is NonSerialized, so
        /// it is null after deserialization until it is set again.
        /// </summary>
        public T ConvertToType<T>(IHashObject queryParams)
        {
            return (T)this.objectConverter.ConvertObjectToType(queryParams, typeof(T));
        }

        private PagerDataSourceState _PagerDataSourceState;
        public PagerDataSourceState PagerDataSourceState
        {
            get
            {
                return _PagerDataSourceState;
            }
            // Only code in this assembly, such as SetQueryParams and CancelSubtotal, can change
            // the state.
            internal set
            {
                _PagerDataSourceState = value;
            }
        }

        private bool _RealRowItemCount;
        public bool RealRowItemCount
        {
            get
            {
                return _RealRowItemCount;
            }
            set
            {
                _RealRowItemCount = value;
            }
        }

        protected DataOrder[] Orders
        {
            get { return this.orders; }
            set { this.orders = value; }
        }

        /// <summary>
        /// Returns the first order, or null when none are set.
        /// </summary>
        protected DataOrder Order
        {
            get
            {
                if (this.orders != null && this.orders.Length > 0)
                {
                    return this.orders[0];
                }
                return null;
            }
        }
        protected DataFilter Filter
        {
            get
            {
                return this.filter;
            }
        }
        public string PageUrl
        {
            get
            {
                return this.pageUrl;
            }
            set
            {
                this.pageUrl = value;
            }
        }
        public string SessionID
        {
            get
            {
                return this.sessionID;
            }
            set
            {
                this.sessionID = value;
            }
        }
        public string PagerId
        {
            get
            {
                return this.pagerId;
            }
            set
            {
                this.pagerId = value;
            }
        }
        public bool IsReporting
        {
            get
            {
                return this.isReporting;
            }
            set
            {
                this.isReporting = value;
            }
        }
    }
}
