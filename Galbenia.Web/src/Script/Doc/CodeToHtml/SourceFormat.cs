using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace Galbenia.Web.Script.Doc.CodeToHtml {
    /// <summary>把源代码格式化成带高亮的 HTML（pre 块）</summary>
    public abstract class SourceFormat {
        private bool lineNumbers;
        private Regex codeRegex;

        /// <summary>是否在每行前显示行号</summary>
        public bool LineNumbers {
            get { return lineNumbers; }
            set { lineNumbers = value; }
        }

        /// <summary>匹配需要高亮的片段的正则表达式，由子类建立</summary>
        protected Regex CodeRegex {
            get { return codeRegex; }
            set { codeRegex = value; }
        }

        /// <summary>
        /// HTML-encodes source, marks the parts CodeRegex finds (via MatchEval) and wraps the
        /// result in a pre block, with line numbers when LineNumbers is set.
        /// </summary>
        public string FormatCode(string source) {
            if (source == null)
                source = string.Empty;
            // Tabs become four spaces so the pre block keeps the layout.
            source = source.Replace("\t", "    ");
            string formatted = codeRegex != null ? Highlight(source) : HtmlEncode(source);
            StringBuilder sb = new StringBuilder();
            sb.Append("<pre class=\"csharpcode\">");
            if (lineNumbers) {
                StringReader reader = new StringReader(formatted);
                string line;
                int i = 0;
                while ((line = reader.ReadLine()) != null) {
                    i++;
                    if (i > 1)
                        sb.Append("\r\n");
                    sb.Append("<span class=\"lnum\">").Append(i.ToString().PadLeft(4)).Append(":  </span>").Append(line);
                }
            }
            else {
                sb.Append(formatted);
            }
            sb.Append("</pre>");
            return sb.ToString();
        }

        /// <summary>The HTML for one match of CodeRegex.</summary>
        protected abstract string MatchEval(Match match);

        protected static string HtmlEncode(string text) {
            return text.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;");
        }

        // Matches go through MatchEval, the text between them is only encoded.
        private string Highlight(string source) {
            StringBuilder sb = new StringBuilder();
            int last = 0;
            foreach (Match m in codeRegex.Matches(source)) {
                sb.Append(HtmlEncode(source.Substring(last, m.Index - last)));
                sb.Append(MatchEval(m));
                last = m.Index + m.Length;
            }
            sb.Append(HtmlEncode(source.Substring(last)));
            return sb.ToString();
        }
    }
}
