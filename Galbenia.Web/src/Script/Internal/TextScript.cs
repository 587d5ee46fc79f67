/*
 * Represents literal template text as a script: Compile returns the same instance, and Run writes
 * the text as it is, or nothing when it is null.
 */
namespace Galbenia.Web.Script.Internal {

  /// <summary>
  /// 代表一段文本。
  /// </summary>
  internal class TextScript : IScript {
    private string text;

    public TextScript(string text) {
      this.text = text;
    }

    public override string ToString() {
      return base.ToString() + "[text=" + text + "]";
    }

    public IScript Compile() {
      return this;
    }

    public void Run(ScriptContext context, HtmlTextWriter writer) {
      if (text != null) {
        writer.WriteText(text);
      }
    }
  }
}
