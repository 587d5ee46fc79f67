using System;
using System.Web.UI;
using Galbenia;
using Galbenia.Web.Common;

namespace Galbenia.Web.Script {
    /// <summary>
    /// 图表数据源
    /// </summary>
    [Serializable]
    public class ChartDataSourceParams {
        /// <summary>
        /// Internal, so only code in this assembly can set the data source; the field name stays
        /// public.
        /// </summary>
        internal ChartDataSourceBase DataSource;
        public string DataSourceField;

        /// <summary>
        /// A copy of these params of the same type, for one session's data source.
        /// </summary>
        internal ChartDataSourceParams Copy() {
            return (ChartDataSourceParams)MemberwiseClone();
        }
    }
}
