/*
 * A page that hosts an embedded frame. It reads Title, Id and Url from the query string, fills in
 * defaults for a missing title or id, and drops any Url that does not resolve to http or https
 * before storing the values in Context.
 */
using System;
using System.Web.UI;

namespace Galbenia.Web.UI
{
    public class IFrame : Galbenia.Web.Script.Page
    {
        public override void Initialize()
        {
            base.Initialize();
            string t = Request.QueryString["Title"];
            if (string.IsNullOrEmpty(t))
            {
                t = "嵌入IFrame";
            }

            Context["Title"] = t;
            string id = Request.QueryString["Id"];
            if (string.IsNullOrEmpty(id))
            {
                id = "__mainIFrame";
            }
            Context["ID"] = id;
            string url = Request.QueryString["Url"];
            // An unusable Url is stored as null rather than passed through.
            if (!IsWebUrl(url))
            {
                url = null;
            }
            Context["Url"] = url;
        }

        private bool IsWebUrl(string url)
        {
            Uri target;
            // Relative URLs are resolved against the current request URL, so "/a/b.aspx" becomes
            // an address on the same host. Absolute URLs keep their own scheme.
            if (string.IsNullOrEmpty(url) || !Uri.TryCreate(Request.Url, url, out target))
            {
                return false;
            }
            // Accepts only http and https. For example, a "javascript:" or "file:" URL is
            // rejected.
            return target.Scheme == Uri.UriSchemeHttp || target.Scheme == Uri.UriSchemeHttps;
        }
    }
}
