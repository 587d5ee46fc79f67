/*
 * Provides print and capture controls built on object elements. CPrintOCX outputs only a script
 * include, and ObjectTagEx registers an extra script file while setting up client script.
 * BarcodePrint, PosPrint and Feedback each fix a class ID in their constructor and hide themselves
 * before rendering; BarcodePrint also renders a hidden CPrintWriteData div first. Feedback
 * requires a web method name, which is sent to the client as a resolved URL together with five
 * event handlers.
 */
using System.Web.UI;

using Galbenia.Web.Script.Core;

namespace Galbenia.Web.Script.UI {
  /// <summary>
  /// 蓝字打印数据接口
  /// </summary>
  public class CPrintOCX : WebControl {
    protected override void Render(HtmlTextWriter writer) {
      // Writes no markup of its own, only the script include.
      writer.WriteScriptInclude(this.Page.GetGalbeniaWebResourceUrl("UI/Report/cprint.js"));
    }
  }

  /// <summary>
  ///  可编程的ObjectTag
  /// </summary>
  public class ObjectTagEx : ObjectTag {
    protected override void InitScript() {
      base.InitScript();
      // Registration happens during InitScript, so every subclass that calls base.InitScript gets
      // the script file.
      this.Page.RegisterGalbeniaScriptResourceInclude("js/controlsEx.js");
    }
  }

  /// <summary>
  /// 蓝字开始打印
  /// </summary>
  public class CPrintWriteData : WebControlEx {
    protected override string GetScriptTypeName() {
      return "CPrintWriteData";
    }

    protected override void BeginRender(HtmlTextWriter writer) {
      base.BeginRender(writer);
      writer.WriteBeginDiv();
    }

    protected override void EndRender(HtmlTextWriter writer) {
      Style.Visible = false;
      base.EndRender(writer);
      writer.WriteEndTag();
    }
  }

  /// <summary>
  /// 蓝字条形码打印机
  /// </summary>
  public class BarcodePrint : ObjectTagEx {
    public BarcodePrint() {
      ClassID = "clsid:6cfb0be6-4e16-420c-b91e-b5fb1af37d29";
    }

    protected override string GetScriptTypeName() {
      return "BarcodePrint";
    }

    public override void RenderTag(HtmlTextWriter writer) {
      // The companion data control is rendered first, so its div comes before this object element
      // in the output.
      CPrintWriteData dataClient = CreateControl<CPrintWriteData>();
      dataClient.RenderTag(writer);

      // Visible is cleared after the companion render, so it affects only this object; the div
      // hides itself in its own EndRender.
      Style.Visible = false;
      base.RenderTag(writer);
    }
  }

  /// <summary>
  /// 小票打印机
  /// </summary>
  public class PosPrint : ObjectTagEx {
    public PosPrint() {
      ClassID = "clsid:9b983936-bb03-4418-9928-2ebf2c34bbc0";
    }

    protected override string GetScriptTypeName() {
      return "PosPrint";
    }

    public override void RenderTag(HtmlTextWriter writer) {
      Style.Visible = false;
      base.RenderTag(writer);
    }
  }

  /// <summary>
  /// Webservice截图传输工具
  /// </summary>
  public class Feedback : ObjectTagEx {
    public Feedback() {
      ClassID = "CLSID:07DC6410-D375-4448-A536-10F5B89D069E";
    }

    private string onStartPost;
    private string onEndPost;
    private string onCancelPost;
    private string onScreenshot;
    private string onShortcut;
    private string webMethod;

    protected override void InitScript() {
      base.InitScript();
      // The check runs in InitScript, not at render, and after base.InitScript, so the extra
      // script is already registered when it throws.
      if (string.IsNullOrEmpty(webMethod)) throw new MissingAttributeException("webMethod");
      AddScriptProperty("webMethodUrl", context.PageInfo.GetWebMethodPath(webMethod));
      AddScriptEvent("startPost", onStartPost);
      AddScriptEvent("endPost", onEndPost);
      AddScriptEvent("cancelPost", onCancelPost);
      AddScriptEvent("screenshot", onScreenshot);
      AddScriptEvent("shortcut", onShortcut);
    }

    protected override string GetScriptTypeName() {
      return "Feedback";
    }

    public override void RenderTag(HtmlTextWriter writer) {
      Style.Visible = false;
      base.RenderTag(writer);
    }

    public string WebMethod {
      get { return webMethod; }
      set { webMethod = value; }
    }

    public string OnStartPost {
      get { return onStartPost; }
      set { onStartPost = value; }
    }

    public string OnEndPost {
      get { return onEndPost; }
      set { onEndPost = value; }
    }

    public string OnCancelPost {
      get { return onCancelPost; }
      set { onCancelPost = value; }
    }

    public string OnScreenshot {
      get { return onScreenshot; }
      set { onScreenshot = value; }
    }

    public string OnShortcut {
      get { return onShortcut; }
      set { onShortcut = value; }
    }
  }
}
