/*
 * Carries the data for one print or export request: a report address, a token, client parameters,
 * and print and export counts, all as plain settable properties with no checks.
 */
using Galbenia.Web.Script;

namespace Galbenia.Web.Common
{
    public class PrintInfo
    {
        /// <summary>
        /// Null until assigned, since the class has no constructor.
        /// </summary>
        private string _reportUrl;

        public string ReportUrl
        {
            get { return _reportUrl; }
            set { _reportUrl = value; }
        }

        private string _token;

        public string Token
        {
            get { return _token; }
            set { _token = value; }
        }

        /// <summary>
        /// 客户端随打印带来的参数（如单据类型、单据编号）
        /// </summary>
        public IHashObject ClientParams { get; set; }

        /// <summary>
        /// 本次打印的份数
        /// </summary>
        public int PrintTimes { get; set; }

        /// <summary>
        /// 本次导出的次数
        /// </summary>
        public int ExportTimes { get; set; }
    }
}
