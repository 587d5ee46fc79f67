/*
 * Redirects the response to Url, converted by context.ConvertUrl, when the tag runs; passing false
 * lets the request continue instead of ending it. A null Url throws MissingAttributeException.
 */
namespace Galbenia.Web.Script.UI
{
    public class ServerRedirect: Tag
    {
        private string url;
        
        public override void DoTag(HtmlTextWriter writer)
        {
            if (url == null)
                throw new MissingAttributeException("Url");
            context.Response.Redirect(context.ConvertUrl(url), false);
        }

        /// <summary>
        /// 要重定向到的地址
        /// </summary>
        public string Url
        {
            get
            {
                return url;
            }
            set
            {
                url = value;
            }
        }
    }
}
