/*
 * Adds CSS to the page rather than writing it in place: Url is turned into a web resource URL, Src
 * is converted with context.ConvertUrl, and either becomes a CSS link; with neither set, the tag
 * body is added as a style block. Url takes precedence over Src.
 */
using System.Web;

namespace Galbenia.Web.Script.UI {
    /// <summary>
    /// 样式标签。这是一种直接表示。在代理端就等同于将这些css内容放入 &lt;head&gt; ... &lt;/head&gt; 中
    /// </summary>
    public class Style : LiteralControl {
        private string url;
        private string src;

        /// <summary>
        /// 重写。渲染
        /// </summary>
		protected override void Render(HtmlTextWriter writer) {
            if (!string.IsNullOrEmpty(url)) { //样式文件地址
                this.Page.RegisterCssLink(Page.GetWebResourceUrl(url));
            }
            else if (!string.IsNullOrEmpty(src)) { //样式文件地址
                this.Page.RegisterCssLink(context.ConvertUrl(src));
            }
            else {
                this.Page.AddStyleBlock(GetBodyText(writer.Indenting));
            }
        }

        /// <summary>
        /// 样式文件地址
        /// </summary>
        public string Url {
            get { return url; }
            set { url = value; }
        }

        /// <summary>
        /// 没有被全局运行环境系统资源化的样式文件地址
        /// </summary>
        public string Src {
            get { return src; }
            set { src = value; }
        }
    }
}
