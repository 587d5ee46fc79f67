/*
 * Supplies page content for a master page. When the document has one, the body is rendered to text
 * and stored in the script context under ContextPrefix plus PlaceHolder; otherwise the body is
 * written in place.
 */
using System.Web.UI;

using Galbenia.Web.Script.Core;
using Galbenia.Web.Script.UI;

namespace Galbenia.Web.Script.Doc {
  /// <summary>
  /// 用来填充MasterPage父页面ContentPlaceHolder的标签
  /// </summary>
  public class Content : LiteralTag {
    private string placeHolder = ContentPlaceHolder.DefaultID;

    protected override void Render(HtmlTextWriter writer) {
      if (string.IsNullOrEmpty(placeHolder)) {
        throw new MissingAttributeException("Url");
      }

      if (Doc.HasMasterPage) {
        context[ContentPlaceHolder.ContextPrefix + placeHolder] = GetBodyText(writer.Indenting);
      }
      else {
        InvokeBody(writer);
      }
    }

    public string PlaceHolder {
      get { return placeHolder; }
      set { placeHolder = value; }
    }
  }
}
