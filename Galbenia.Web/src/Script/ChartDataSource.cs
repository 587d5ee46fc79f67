/*
 * Chart data sources hold the list of chart items a chart draws and receive query parameters from
 * the page. The base class adds items with palette colours picked by their position. It also keeps
 * a converter, excluded from serialisation, that turns a parameter dictionary into a typed object.
 * ChartDataSource keeps the parameters as a dictionary and either replaces it or merges new keys
 * in, while ChartDataSource<T> converts them into a T. Both then call the virtual DoRefresh hook,
 * which is empty by default.
 */
using System;
using System.Collections.Generic;

namespace Galbenia.Web.Script
{
    /// <summary>
    /// 图表数据源接口
    /// 用于在Grid控件中使用
    /// </summary>
    [Serializable]
    public abstract class ChartDataSourceBase
    {
        /// <summary>
        /// 取图表项目集合
        /// </summary>
        public IList<ChartItem> ChartItems
        {
            get
            {
                return chartItems;
            }
        }

        /// <summary>
        /// 清除所有项目
        /// </summary>
        public void ClearItems()
        {
            this.chartItems.Clear();
        }

        /// <summary>
        /// 增加子项
        /// </summary>
        /// <returns>新项</returns>
        public ChartItem AddItem()
        {
            return AddItem(String.Empty);
        }

        /// <summary>
        /// 增加子项
        /// </summary>
        /// <param name="Title">项名</param>
        /// <returns>新项</returns>
        public ChartItem AddItem(String Title)
        {
            ChartItem item = new ChartItem();
            this.chartItems.Add(item);
            item.Title = Title;

            // The item is added before its colour is chosen because the colour index is the new
            // count minus one. The first item gets palette colour 0, and the seventh and later
            // items get random colours.
            String webColor = ChartCommon.MakeColor(this.chartItems.Count - 1);
            item.WebColor = webColor;
            item.Color = ChartCommon.ToColor(webColor);
            return item;
        }

        /// <summary>
        /// 增加子项
        /// </summary>
        /// <param name="Title">项名</param>
        /// <param name="Value">值</param>
        /// <returns>新项</returns>
        public ChartItem AddItem(String Title, Double Value)
        {
            ChartItem item = AddItem(Title);
            // The single value is stored at x key 1 of the new item's Data.
            item.Data.Add(1, Value);
            return item;
        }

        private IList<ChartItem> chartItems = new List<ChartItem>();

        private Boolean isBetweenLabels = true;

        public Boolean IsBetweenLabels
        {
            get { return isBetweenLabels; }
            set { isBetweenLabels = value; }
        }

        public abstract void SetQueryParams(IDictionary<String, Object> queryParams);

        /// <summary>
        /// Because the field is not serialised, it is null after deserialisation until
        /// SetObjectConverter runs again. ChartCommon.InitDataSource sets it before passing
        /// parameters in.
        /// </summary>
        [NonSerialized]
        private IObjectConverter objectConverter;

        internal void SetObjectConverter(IObjectConverter objectConverter)
        {
            this.objectConverter = objectConverter;
        }

        protected T ConvertToType<T>(IDictionary<String, Object> queryParams)
        {
            // A converter must already be set. The dictionary is converted to T and cast.
            return (T)objectConverter.ConvertObjectToType(queryParams, typeof(T));
        }

        protected virtual void DoRefresh() { }
    }

    [Serializable]
    public class ChartDataSource : ChartDataSourceBase
    {
        protected IDictionary<String, Object> queryParams;

        private Boolean saveQueryParams;

        public ChartDataSource()
        {
            // Starts with an empty HashObject so that a merging instance has a dictionary to write
            // into.
            queryParams = new HashObject();
        }

        public ChartDataSource(Boolean saveQueryParams)
            : this()
        {
            this.saveQueryParams = saveQueryParams;
        }

        public override void SetQueryParams(IDictionary<String, Object> queryParams)
        {
            // Without saving, the incoming dictionary replaces the stored one, even when it is
            // null. With saving, incoming keys are copied in and overwrite equal keys, absent keys
            // are kept, and a null argument changes nothing. Example: stored {a:1} merged with
            // {a:2, b:3} gives {a:2, b:3}.
            if (!saveQueryParams)
            {
                this.queryParams = queryParams;
            }
            else
            {
                if (queryParams != null)
                {
                    if (this.queryParams == null)
                    {
                        this.queryParams = new HashObject();
                    }

                    foreach (KeyValuePair<String, Object> pair in queryParams)
                    {
                        this.queryParams[pair.Key] = pair.Value;
                    }
                }
            }
            // DoRefresh runs after every call, whether or not anything changed.
            DoRefresh();
        }
    }

    [Serializable]
    public class ChartDataSource<T> : ChartDataSourceBase where T : new()
    {
        protected T queryParams;

        public ChartDataSource()
        {
            // The new() constraint supplies a default T before any parameters arrive.
            queryParams = new T();
        }

        public override void SetQueryParams(IDictionary<String, Object> queryParams)
        {
            // Each call replaces the whole T with the converted dictionary; nothing is merged.
            this.queryParams = ConvertToType<T>(queryParams);
            DoRefresh();
        }
    }
}
