/*
 * Defines color variants of the drop-down edit and the drop-down column. ColorDropDownEdit uses a
 * text input and its own script type name and leaves everything else to the base.
 * ColorDropDownColumn adds a color property, "#FFFFFF" unless changed, to the column's script
 * setup.
 */
using System.Web.UI;

using Galbenia.Web.Script.Core;

namespace Galbenia.Web.Script.UI {
  /// <summary>
  /// 自定义下拉颜色框
  /// </summary>
  public class ColorDropDownEdit : DropDownEditBase {

    public ColorDropDownEdit() {
      
    }

    protected override string GetInputTypeName() {
      return "text";
    }

    protected override void EndRender(HtmlTextWriter writer) {

      base.EndRender(writer);

    }

    protected override string GetScriptTypeName() {
      return "ColorDropDownEdit";
    }

    protected override void InitScript() {
      base.InitScript();

    }

  }

  public class ColorDropDownColumn : DropDownColumnBase {

    private string color = null;

    public string Color {
      get { return color; }
      set { color = value; }
    }

    public ColorDropDownColumn() {
      Color = "#FFFFFF";
    }

    protected override string GetScriptTypeName() {
      return "ColorDropDownColumn";
    }

    protected override void InitScript() {
      base.InitScript();
      AddScriptProperty("color", Color, 0);
    }
  }
}
