/*
 * Renders an object element for a Silverlight program. BeginRender opens the element with its data
 * and type attributes, and EndRender writes the param children and closes it. Source is required,
 * and its URL is converted and passed through SilverlightUI.AddVersionTag before output.
 */
namespace Galbenia.Web.Script.UI
{
    /// <summary>
    /// Silverlight 程序：输出 object 元素，Source（.xap）带版本号，程序更新后浏览器会重新下载。
    /// </summary>
    public class Silverlight : WebControl
    {
        private string source;
        private string initParams;

        protected override string GetCssClass()
        {
            return "Silverlight";
        }

        protected override void BeginRender(HtmlTextWriter writer)
        {
            // Source is checked before anything is written, so a missing Source leaves no
            // half-open object element.
            if (string.IsNullOrEmpty(source))
                throw new MissingAttributeException("Source");
            base.BeginRender(writer);
            writer.WriteBeginObject();
            writer.WriteAttribute("data", "data:application/x-silverlight-2,");
            writer.WriteAttribute("type", "application/x-silverlight-2");
        }

        protected override void EndRender(HtmlTextWriter writer)
        {
            base.EndRender(writer);
            // The params come after the base end-render output and just before the closing tag.
            // Empty values produce no param, so an unset InitParams writes nothing.
            WriteParam(writer, "source", SilverlightUI.AddVersionTag(context.ConvertUrl(source), context.Session));
            WriteParam(writer, "initParams", initParams);
            WriteParam(writer, "windowless", "true");
            writer.WriteEndTag();
        }

        /// <summary>
        /// Writes one self-closing param element with name and value attributes.
        /// </summary>
        private static void WriteParam(HtmlTextWriter writer, string name, string value)
        {
            if (string.IsNullOrEmpty(value))
                return;
            writer.WriteBeginTag("param");
            writer.WriteNameAttribute(name);
            writer.WriteValueAttribute(value);
            writer.WriteEndInlineTag();
        }

        /// <summary>.xap 文件地址（可用 ~/ 开头）</summary>
        public string Source
        {
            get { return source; }
            set { source = value; }
        }

        /// <summary>传给程序的参数，如 "a=1,b=2"</summary>
        public string InitParams
        {
            get { return initParams; }
            set { initParams = value; }
        }
    }
}
