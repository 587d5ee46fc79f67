/*
 * Records a name and content pair on the enclosing page tag instead of writing HTML itself. The
 * page outputs the collected metas in its head.
 */
namespace Galbenia.Web.Script.UI
{
    /// <summary>
    /// 页面头部的 &lt;meta name="Name" content="Content"&gt;，由所在的 Page 在 head 中输出。
    /// </summary>
    public class Meta : Tag
    {
        private string name;
        private string content;

        public override void DoTag(HtmlTextWriter writer)
        {
            // Name is checked before the page lookup, so a nameless Meta fails first. Content may
            // be null and is stored as given, keyed by Name.
            if (string.IsNullOrEmpty(name))
                throw new MissingAttributeException("Name");
            PageTag page = FindAncestorWithType(typeof(PageTag)) as PageTag;
            if (page == null)
                throw new ScriptTagException("Meta 必须放在 Page 中");
            page.Metas[name] = content;
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public string Content
        {
            get { return content; }
            set { content = value; }
        }
    }
}
