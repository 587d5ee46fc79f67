/*
 * Simple public-field holders for report printing options and print plug-in requirements.
 */
namespace Galbenia.Web.Script
{
    public class ReportParams
    {
        public bool QuickPrint = false;
    }

    public class ReportConfig
    {
        /// <summary>
        /// 最新打印插件的下载链接，客户从这链接中下载安装
        /// </summary>
        public string DownloadUrl;
        public string RequiredVersion;
    }
}
