/*
 * Turns an inline "#{ ... }" event script into a JavaScript function taking sender. Parse detects
 * the #{...} form, and the nested parser rewrites every word match: words following a dot become
 * getter calls, bare identifiers become fields of form, and words that are quoted, called,
 * $-prefixed or reserved stay as they are. For example, "#{txtName.value = 'x'}" becomes
 * "function(sender) {var form=sender.get_form(); form.txtName.get_value() = 'x';}".
 */
using System;
using System.Text.RegularExpressions;
using System.Web.UI;

namespace Galbenia.Web.Script.UI {
    /// <summary>
    /// 内联事件处理器（支持 #{ ... } 语法）
    /// <para>语法说明：</para>
    /// <para>
    /// 1. 在其内部能引用 sender。<br />
    /// 2. 在其内部能引用指定 ID 的控件，但指定的 ID 必须不等于 sender, true 和 false。<br />
    /// 3. 不能引用 form，当指定的 ID 等于 form 时则视为控件。<br />
    /// 4. 在其内部，如果一个标识符后面是小括号或美元符或单引号或双引号，则该标识符不被解释为控件。<br />
    /// 5. 在其内部的美元符是引用环境变量的特殊语法<br />
    /// 6. 在其内部的单引号和双引号可以像 JavaScript 的字符串那样使用<br />
    /// </para>
    /// </summary>
    public static class InlineEventHandler {
        
        /// <summary>
        /// Returns false and leaves the trimmed script unchanged when it does not start with '#'.
        /// Otherwise it replaces the script with the generated function and returns true.
        /// </summary>
        public static bool Parse(ref string script) {
            if (script == null) {
                throw new ArgumentNullException("script");
            }

            script = script.Trim();
            int len = script.Length;
            if (len >= 1 && script[0] == '#') {
                // Requires '{' after '#', a closing '}' and at least one inner character, so "#{}"
                // (length 3) is rejected while "#{a}" is accepted.
                if (len <= 3 || script[1] != '{' || script[len - 1] != '}') {
                    throw new ArgumentException("内联事件脚本“" + script + "”语法错，请用“#{”开始、用“}”结束");
                }

                // Substring(2, len - 3) drops the leading "#{" and the trailing "}".
                InlineEventParser parser = new InlineEventParser(script.Substring(2, len - 3).Trim());
                script = parser.Eval();
                return true;
            }
            return false;
        }

        private class InlineEventParser {
            private static readonly Regex regex = new Regex(@"\w+", RegexOptions.Compiled);
            private string script;
            private int length;
            private bool useForm;

            public InlineEventParser(string script) {
                this.script = script;
                this.length = script.Length;
            }

            /// <summary>
            /// useForm is set by DoMatchEval during Replace, so it must be read only after the
            /// replacement has finished.
            /// </summary>
            public string Eval() {
                string result = regex.Replace(script, DoMatchEval);
                if (result[result.Length - 1] != ';') {
                    result = result + ";";
                }
                if (useForm) {
                    result = "var form=sender.get_form(); " + result;
                }
                return Build(result);
            }

            private static string Build(string body) {
                return "function(sender) {" + body + "}";
            }

            private string DoMatchEval(Match match) {
                string value = match.Value;
                int index = match.Index;
                char prevChar = index > 0 ? script[index - 1] : '\0';
                int valueLength = value.Length;
                int nextCharIndex = index + valueLength;
                // '\0' stands in for both neighbours at the ends of the script.
                char nextChar = nextCharIndex <= length - 1 ? script[nextCharIndex] : '\0';

                if (GetIsInQuoted(index, valueLength)) {
                    return value;
                } else if (value == "form") {
                    useForm = true;
                    return value;
                } else if (nextChar == '(' || prevChar == '$' || prevChar == '\'' || prevChar == '"') {
                    return value;
                } else if (prevChar == '.') {
                    // A word after a dot becomes a getter call, so ".value" becomes
                    // ".get_value()".
                    return "get_" + value + "()";
                } else if (GetIsControlId(value)) {
                    useForm = true;
                    return "form." + value;
                } else {
                    return value;
                }
            }

            /// <summary>
            /// Rejects words starting with a digit, so numeric literals stay unchanged, and
            /// excludes sender, true and false.
            /// </summary>
            private bool GetIsControlId(string s) {
                char c = s[0];
                if (c == '_' || (c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z')) {
                    if (s == "sender" || s == "true" || s == "false") {
                        return false;
                    }
                    return true;
                } else {
                    return false;
                }
            }

            /// <summary>
            /// Checks only for a single quote somewhere before the word and another somewhere after
            /// it, without checking whether they pair.
            /// </summary>
            private bool GetIsInQuoted(int index, int length) {
                bool hasQuote = false;
                for (int i = index - 1; i >= 0; i--) {
                    if (this.script[i] == '\'') {
                        hasQuote = true;
                        break;
                    }
                }
                if (hasQuote) {
                    for (int i = index + length; i < this.script.Length; i++) {
                        if (this.script[i] == '\'') {
                            return true;
                        }
                    }
                }
                return false;
            }
        }
    }
}
