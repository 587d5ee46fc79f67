/*
 * Highlights HTML or XML by matching comments and tags, then, inside each tag, colouring attribute
 * names and values with a second regex.
 */
using System.Text.RegularExpressions;

namespace Galbenia.Web.Script.Doc.CodeToHtml {
    /// <summary>格式化 HTML / XML 文本：注释、标记名与属性分别高亮</summary>
    internal class HtmlFormat : SourceFormat {
        public HtmlFormat() {
            // The tag group includes an optional "/" for closing tags, and the lazy attrs group
            // stops at the first ">".
            CodeRegex = new Regex(@"(?<comment><!--.*?-->)|(?<tag></?[\w:.-]+)(?<attrs>[^>]*?)(?<end>/?>)", RegexOptions.Singleline);
        }

        private static readonly Regex attributeRegex = new Regex(@"([\w:.-]+)(\s*=\s*)(""[^""]*""|'[^']*'|[^\s>]+)?", RegexOptions.Singleline);

        protected override string MatchEval(Match match) {
            if (match.Groups["comment"].Success)
                return "<span class=\"rem\">" + HtmlEncode(match.Value) + "</span>";
            // Group 2 is required, so a bare attribute such as disabled stays plain text. id="a"
            // becomes an attr span for id, then =, then a kwrd span for "a".
            string attrs = attributeRegex.Replace(HtmlEncode(match.Groups["attrs"].Value),
                m => "<span class=\"attr\">" + m.Groups[1].Value + "</span>" + m.Groups[2].Value
                     + (m.Groups[3].Success ? "<span class=\"kwrd\">" + m.Groups[3].Value + "</span>" : string.Empty));
            return "<span class=\"html\">" + HtmlEncode(match.Groups["tag"].Value) + "</span>" + attrs
                + "<span class=\"html\">" + HtmlEncode(match.Groups["end"].Value) + "</span>";
        }
    }
}
