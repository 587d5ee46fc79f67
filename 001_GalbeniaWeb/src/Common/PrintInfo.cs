namespace Galbenia.Web.Common
{
    /// <summary>
    /// Plain holder; setters store any value, null included, without checking it.
    /// </summary>
    public class PrintInfo
    {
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
    }
}
