/*
 * Writes into a master page the text that a Content tag stored in the script context under
 * ContextPrefix plus this tag's ID, or a red marker when nothing was stored.
 */
using System.Web.UI;

using Galbenia.Web.Script.Core;
using Galbenia.Web.Script.UI;

namespace Galbenia.Web.Script.Doc {
  /// <summary>
  /// 用于在模版页面定义一个占位符, Content标签中的内容会填充到这里
  /// </summary>
  public class ContentPlaceHolder : LiteralTag {
    private string id = DefaultID;

    internal const string DefaultID = "__Main";
    internal const string ContextPrefix = "_mp_";

    protected override void Render(HtmlTextWriter writer) {
      if (string.IsNullOrEmpty(id)) {
        throw new MissingAttributeException("id");
      }

      // This key must equal the one Content builds; with both IDs left at their defaults it is
      // "_mp_" + "__Main" = "_mp___Main".
      string text = (string)context[ContextPrefix + id];
      if (text == null) {
        text = "<font color=red>空白</font>";
      }

      writer.WriteText(text);
    }

    public string ID {
      get { return id; }
      set { id = value; }
    }
  }
}
