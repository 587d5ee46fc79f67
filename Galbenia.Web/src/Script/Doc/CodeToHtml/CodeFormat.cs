/*
 * Builds one highlighting regex in the constructor from the comment, string, preprocessor and
 * keyword patterns that a subclass supplies. SourceFormat then runs that regex over the source and
 * passes each match to MatchEval, which wraps it in a span chosen by whichever named group
 * matched. The constructor reads the abstract and virtual properties, so their values must not
 * depend on fields that a subclass constructor sets.
 */
using System.Text;
using System.Text.RegularExpressions;

namespace Galbenia.Web.Script.Doc.CodeToHtml {
    /// <summary>按注释、字符串、关键字与预处理指令高亮的代码格式</summary>
    public abstract class CodeFormat : SourceFormat {
        /// <summary>
        /// The alternatives are tried in order at each position, so a comment or string consumes
        /// any keywords inside it: in T-SQL, "-- select" is one comment span.
        /// </summary>
        protected CodeFormat() {
            string keywords = WordsToPattern(Keywords);
            string preprocessors = WordsToPattern(Preprocessors);
            StringBuilder pattern = new StringBuilder();
            pattern.Append("(?<comment>").Append(CommentRegEx).Append(')');
            pattern.Append("|(?<string>").Append(StringRegEx).Append(')');
            // The group is added only when the pattern is non-empty, because an empty alternative
            // would match the empty string.
            if (preprocessors.Length > 0)
                pattern.Append("|(?<preproc>").Append(preprocessors).Append(')');
            // With \b on both sides, "in" cannot match inside "inner"; the regex backtracks to the
            // later "inner" alternative instead.
            pattern.Append("|(?<keyword>\\b(?:").Append(keywords).Append(")\\b)");
            // Singleline lets . cross newlines, so a block comment can span several lines.
            RegexOptions options = RegexOptions.Singleline;
            if (!CaseSensitive)
                options |= RegexOptions.IgnoreCase;
            CodeRegex = new Regex(pattern.ToString(), options);
        }

        /// <summary>以空格分隔的关键字</summary>
        protected abstract string Keywords { get; }

        /// <summary>以空格分隔的预处理指令</summary>
        protected virtual string Preprocessors {
            get { return string.Empty; }
        }

        /// <summary>匹配注释的正则表达式</summary>
        protected abstract string CommentRegEx { get; }

        /// <summary>匹配字符串的正则表达式</summary>
        protected abstract string StringRegEx { get; }

        /// <summary>关键字是否区分大小写</summary>
        public virtual bool CaseSensitive {
            get { return true; }
        }

        /// <summary>
        /// RemoveEmptyEntries keeps double spaces from producing empty alternatives, and Escape
        /// makes any regex metacharacter in a word match literally.
        /// </summary>
        private static string WordsToPattern(string words) {
            string[] parts = words.Split(new[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < parts.Length; i++)
                parts[i] = Regex.Escape(parts[i]);
            return string.Join("|", parts);
        }

        protected override string MatchEval(Match match) {
            string text = HtmlEncode(match.Value);
            // The span is closed and reopened at each newline, so every line of a multi-line
            // comment has balanced tags when FormatCode splits the output into numbered lines.
            if (match.Groups["comment"].Success)
                return "<span class=\"rem\">" + text.Replace("\n", "</span>\n<span class=\"rem\">") + "</span>";
            if (match.Groups["string"].Success)
                return "<span class=\"str\">" + text + "</span>";
            if (match.Groups["preproc"].Success)
                return "<span class=\"preproc\">" + text + "</span>";
            // Keyword is the only group left when none of the others matched.
            return "<span class=\"kwrd\">" + text + "</span>";
        }
    }
}
