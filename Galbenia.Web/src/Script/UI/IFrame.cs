/*
 * Renders an iframe showing another page. Src is used as the address when it is set; otherwise Url
 * is resolved through the page's web resource lookup, and having neither fails. The frame has no
 * border, and scrolling is switched off only when Scrolling is false.
 */
using System.Web.UI;

using Galbenia.Web.Script.Core;

namespace Galbenia.Web.Script.UI {
  /// <summary>
  /// 显示另一个页面
  /// </summary>
  public class IFrame : WebControl {
    private string url;
    private string src;
    private bool scrolling = true;

    protected override string GetCssClass() {
      return "IFrame";
    }

    protected override void BeginRender(HtmlTextWriter writer) {
      base.BeginRender(writer);

      if (string.IsNullOrEmpty(Src) && string.IsNullOrEmpty(url)) {
        throw new MissingAttributeException("Url");
      }

      writer.WriteBeginIFrame();
      writer.WriteSrcAttribute(!string.IsNullOrEmpty(src) ? src : Page.GetWebResourceUrl(url));
      writer.WriteAttribute("frameborder", 0);
      if (!scrolling) writer.WriteAttribute("scrolling", "no");
    }

    protected override void EndRender(HtmlTextWriter writer) {
      base.EndRender(writer);
      writer.WriteEndTag();
    }

    public string Url {
      get { return url; }
      set { url = value; }
    }

    public string Src {
      get { return src; }
      set { src = value; }
    }

    public int Width {
      get { return Style.Width; }
      // Stores two less than the value given and returns the stored value, so Width = 300 reads
      // back as 298; Height works the same way.
      set { Style.Width = value - 2; }
    }

    public int Height {
      get { return Style.Height; }
      set { Style.Height = value - 2; }
    }

    public bool Scrolling {
      get { return scrolling; }
      set { scrolling = value; }
    }
  }
}
