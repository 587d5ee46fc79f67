/*
 * Renders an img element, optionally wrapped in a full-width table cell for non-left alignment.
 * Client script and a client ID are produced only when the base needs script or a click or
 * double-click handler is set. With neither Src nor Url, the blank skin image is used. Src goes
 * through the context's URL conversion, and Url through the page's web resource lookup.
 */
using System;
using System.Web.UI;

using Galbenia.Web.Script.Core;

namespace Galbenia.Web.Script.UI {

  /// <summary>
  /// 图片标签
  /// </summary>
  public class Image : WebControl {
    private string src;
    private string url;
    private ImageAlign align;
    private HAlign hAlign = HAlign.Left;
    private string onClick;
    private string onDblClick;

    protected override string GetScriptTypeName() {
      return NeedClientScript ? "Image" : null;
    }

    /// <summary>
    /// Null when no client script is needed, matching GetScriptTypeName returning null.
    /// </summary>
    public override string ClientID {
      get { return NeedClientScript ? base.ClientID : null; }
    }

    internal override bool NeedClientScript {
      get { return base.NeedClientScript || (!string.IsNullOrEmpty(onClick)) || !string.IsNullOrEmpty(onDblClick); }
    }

    /// <summary>
    /// Rejects any src starting with '#'; null passes.
    /// </summary>
    internal static void CheckImageSrc(string src) {
      if (src != null && src.StartsWith("#")) {
        throw new ArgumentException("图片地址“" + src + "”以#开头是不对的");
      }
    }

    protected override void BeginRender(HtmlTextWriter writer) {
      base.BeginRender(writer);

      if (string.IsNullOrEmpty(src) && string.IsNullOrEmpty(url)) {
        // Writes the blank image address into the src field itself, so Src reads back non-empty
        // after rendering.
        src = Page.GetGalbeniaWebResourceUrl("skins/blank.gif");
      }
      else {
        // When only Url is set, src is null here and the check passes.
        CheckImageSrc(src);
      }

      // Any HAlign other than Left opens three elements, which EndRender closes with three
      // WriteEndTag calls; both sides test the same condition.
      if (hAlign != HAlign.Left) {
        writer.WriteBeginTable();
        writer.WriteAttribute("width", "100%");
        writer.WriteBeginTr();
        writer.WriteBeginTd();
        writer.WriteAttribute("align", HtmlTextWriter.HAlignToString(hAlign, true));
      }

      writer.WriteBeginImg();
      writer.WriteSrcAttribute(!string.IsNullOrEmpty(src) ? context.ConvertUrl(src) : context.PageInfo.GetWebResourceUrl(url));
      writer.WriteAlignAttribute(HtmlTextWriter.ImageAlignToString(align));
    }

    protected override void EndRender(HtmlTextWriter writer) {
      if (!string.IsNullOrEmpty(OnClick) || !string.IsNullOrEmpty(OnDblClick)) {
        Style.Cursor = "pointer";
      }

      base.EndRender(writer);

      writer.WriteEndInlineTag();

      if (hAlign != HAlign.Left) {
        writer.WriteEndTag();
        writer.WriteEndTag();
        writer.WriteEndTag();
      }
    }

    protected override void InitScript() {
      base.InitScript();

      AddScriptProperty("src", src);
      AddScriptEvent("click", onClick);
      AddScriptEvent("dblClick", onDblClick);
    }

    public string Src {
      get { return src; }
      set { src = value; }
    }

    public string Url {
      get { return url; }
      set { url = value; }
    }

    public ImageAlign Align {
      get { return align; }
      set { align = value; }
    }

    public HAlign HAlign {
      get { return hAlign; }
      set { hAlign = value; }
    }

    public int Width {
      get { return Style.Width; }
      set { Style.Width = value; }
    }

    public int Height {
      get { return Style.Height; }
      set { Style.Height = value; }
    }

    public string OnClick {
      get { return onClick; }
      set { onClick = value; }
    }

    public string OnDblClick {
      get { return onDblClick; }
      set { onDblClick = value; }
    }
  }
}
