/*
 * Renders an object element with name, classid, CODEBASE and align attributes, sized through
 * Style, and closes it as an inline tag. ClassID must be set, but the check runs after the base
 * begin render, so a missing ClassID throws only once rendering has started.
 */
using System.Web.UI;

using Galbenia.Web.Script.Core;

namespace Galbenia.Web.Script.UI {
  /// <summary>
  /// 载入Object
  /// </summary>
  public class ObjectTag : WebControl {
    private string codeBase;
    private string classID;
    private string name;
    private HAlign align = HAlign.Left;

    protected override void BeginRender(HtmlTextWriter writer) {
      base.BeginRender(writer);
      if (string.IsNullOrEmpty(classID)) {
        throw new MissingAttributeException("ClassID");
      }

      writer.WriteBeginObject();

      writer.WriteNameAttribute(name);
      writer.WriteAttribute("classid", classID);
      writer.WriteAttribute("CODEBASE", codeBase);
      writer.WriteAlignAttribute(align);
    }

    protected override void EndRender(HtmlTextWriter writer) {
      base.EndRender(writer);
      writer.WriteEndInlineTag();
    }

    public string ClassID {
      get { return classID; }
      set { classID = value; }
    }

    public HAlign Align {
      get { return align; }
      set { align = value; }
    }

    /// <summary>
    /// Width and Height go to Style unchanged, unlike IFrame, which subtracts 2.
    /// </summary>
    public int Width {
      get { return Style.Width; }
      set { Style.Width = value; }
    }

    public int Height {
      get { return Style.Height; }
      set { Style.Height = value; }
    }

    public string Name {
      get { return name; }
      set { name = value; }
    }

    public string CodeBase {
      get { return codeBase; }
      set { codeBase = value; }
    }
  }
}
