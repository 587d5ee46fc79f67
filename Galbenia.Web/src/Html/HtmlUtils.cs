/*
 * Static helpers that turn HTML strings into plain text, remove script blocks or pattern-matched
 * spans, turn text line breaks into <br>, join CSS class names, and screen submitted HTML.
 * Stripping runs a list of case-insensitive regular expressions one after another, each over the
 * previous result, so the order of the patterns decides the outcome. ValidateHTML reads its mode
 * and the comma-separated WhiteList and BlackList from AppSettings. It then passes the input
 * through, throws on a blacklisted tag found by IsMatchTag, HTML-encodes the input and restores
 * whitelisted bare tags, or cuts blacklisted elements out through the pattern-list StripTags
 * overload.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using Galbenia.Configuration;
using Galbenia.Common;

using System.Web;

namespace Galbenia.Web.Html
{
    /// <summary>
    /// HTML操作类
    /// </summary>
    public static class HtmlUtils
    {
        /// <summary>
        /// 去除所有Html格式
        /// </summary>
        /// <param name="html">需要处理的字符串</param>
        /// <returns>处理后的字符串</returns>
        public static String StripTags(String html)
        {
            // Null and empty input both yield an empty string, so callers never get null back.
            if (String.IsNullOrEmpty(html)) return String.Empty;

            //<style>(.|\n)*?</style> 去除<style></style>标签封闭的内容
            //<script>(.|\n)*?</script> 去除<script></script>标签封闭的内容
            //<!--(.|\n)*?--> 去除HTML注释
            //<[^<>]+> 去除所有HTML标签
            //&(nbsp|#160); 等 替换HTML字符实体
            //([\r\n\t])[\s]+ 合并换行及制表符后的空白

            String[] aryReg ={@"<style((.|\n)*?)</style>",
                              @"<script((.|\n)*?)</script>",
                              @"<!--((.|\n)*?)-->",
                              @"<[^<>]+>",
                              
                              @"&(nbsp|#160);",
                              @"&(quot|#34);",
                              @"&(amp|#38);",
                              @"&(lt|#60);",
                              @"&(gt|#62);",
                              @"&(iexcl|#161);",
                              @"&(cent|#162);",
                              @"&(pound|#163);",
                              @"&(copy|#169);",
                              @"&#(\d+);",
                              
                              @"([\r\n\t])[\s]+"};

            // Each replacement pairs with the pattern at the same index in aryReg, so both arrays
            // must keep the same length and order. Blocks, comments and tags become nothing, named
            // entities become their characters, any remaining numeric entity such as &#8212;
            // becomes nothing, and whitespace after a line break or tab becomes one space.
            String[] aryRep ={String.Empty, 
                              String.Empty, 
                              String.Empty, 
                              String.Empty,
                              
                              " ",
                              "\"",
                              "&",
                              "<",
                              ">",
                              "?",
                              "￠",
                              "￡",
                              "(c)",
                              String.Empty,
                              
                              " " };

            String outHtml = html;

            // Style and script blocks are cut with their content before the generic tag pattern
            // runs, because that pattern alone would strip only the tags and leave the script
            // text. Entities are decoded after the tags are gone. Example: "<p>a&nbsp;&nbsp;b</p>"
            // becomes "a  b" in this loop and "a b" after the final space merge.
            for (int i = 0; i < aryReg.Length; i++)
            {
                // A new Regex is built for each pattern on every call. IgnoreCase lets forms such
                // as <SCRIPT> and &NBSP; match as well.
                Regex reg = new Regex(aryReg[i], RegexOptions.IgnoreCase);
                outHtml = reg.Replace(outHtml, aryRep[i]);
            }

            //合并连续的空格
            outHtml = System.Text.RegularExpressions.Regex.Replace(outHtml, "( )+", " ");

            return outHtml;
        }

        /// <summary>
        /// 去除HTML中的Script脚本
        /// </summary>
        /// <param name="html">需要处理的字符串</param>
        /// <returns>处理后的字符串</returns>
        public static String StripScriptTags(String html)
        {
            // Empty or null input gives an empty string.
            if (String.IsNullOrEmpty(html)) return String.Empty;

            //<script>(.|\n)*?</script> 去除<script></script>标签封闭的内容
            String[] aryReg ={@"<script((.|\n)*?)</script>",
                               "\"javascript:"};

            String outHtml = html;

            // Both patterns are removed case-insensitively: first whole script blocks with their
            // content, then each occurrence of the text "javascript: together with its leading
            // double quote.
            for (int i = 0; i < aryReg.Length; i++)
            {
                Regex reg = new Regex(aryReg[i], RegexOptions.IgnoreCase);
                outHtml = reg.Replace(outHtml, String.Empty);
            }

            return outHtml;
        }

        /// <summary>
        /// 根据正则表达式数组去除Html内容
        /// </summary>
        /// <param name="html">需要处理的字符串</param>
        /// <param name="aryReg">正则表达式数组</param>
        /// <returns>处理后的字符串</returns>
        public static String StripTags(string html, string[] aryReg)
        {
            if (String.IsNullOrEmpty(html)) return String.Empty;

            string outHtml = html;

            // Each caller-supplied entry is regular-expression syntax. The entries are applied in
            // array order to the previous result, and each match is replaced with nothing. aryReg
            // must not be null once html is non-empty.
            for (int i = 0; i < aryReg.Length; i++)
            {
                Regex reg = new Regex(aryReg[i], RegexOptions.IgnoreCase);
                outHtml = reg.Replace(outHtml, String.Empty);
            }


            return outHtml;
        }

        /// <summary>
        /// 是否匹配到某些Html
        /// </summary>
        /// <param name="html">需要处理的字符串</param>
        /// <param name="tag">标签值</param>
        /// <returns>判断结果</returns>
        public static Boolean IsMatchTag(String html, String tag)
        {
            // Empty or null html never matches.
            if (String.IsNullOrEmpty(html)) return false;

            // tag is inserted into the pattern without escaping, so any regex characters in it act
            // as regex syntax.
            Regex reg = new Regex(String.Format("<{0}((.|\n)*?)>", tag), RegexOptions.IgnoreCase);
            Boolean isStart = reg.IsMatch(html);

            reg = new Regex(String.Format("</{0}>", tag), RegexOptions.IgnoreCase);
            Boolean isEnd = reg.IsMatch(html);

            // The result is true when either an opening tag or a closing </tag> is found. The two
            // do not have to form a pair.
            return isStart ? true : isEnd;
        }

        /// <summary>
        /// 将文本转为HTML字符
        /// </summary>
        /// <param name="text">文本值</param>
        /// <returns></returns>
        public static String TextToHtml(String text)
        {
            return TextToHtml(text, false);
        }

        /// <summary>
        /// 将文本转为HTML字符
        /// </summary>
        /// <param name="text">文本值</param>
        /// <returns></returns>
        public static String TextToHtml(String text, Boolean keepWhiteSpace)
        {
            // Only \n becomes <br>. The \r of a \r\n pair stays in place, and no other characters
            // are HTML-encoded.
            text = StringUtils.Replace(text, "\n", "<br>", StringComparison.Ordinal);

            if (keepWhiteSpace)
            {
                // Every single space becomes &nbsp;, so runs of spaces keep their width when
                // shown.
                text = StringUtils.Replace(text, " ", "&nbsp;", StringComparison.Ordinal);
            }
            return text;
        }

        public static String JoinCssClass(String class1, String class2)
        {
            // A separating space is added only when both names are non-empty. Otherwise plain
            // concatenation drops the null or empty side: ("a", null) gives "a", and (null, null)
            // gives an empty string.
            if (!String.IsNullOrEmpty(class1) && !String.IsNullOrEmpty(class2))
            {
                return class1 + " " + class2;
            }
            return class1 + class2;
        }

        /// <summary>
        /// 验证Html内容
        /// </summary>
        /// <param name="html">需要验证的Html内容</param>
        /// <returns>验证后的Html内容</returns>
        public static String ValidateHTML(String html)
        {
            // The mode name comes from the HtmlTagValidateMode setting and is compared in lower
            // case, so "Filter" and "FILTER" both select Filter. A missing or unrecognised value
            // falls back to Escape.
            String validateMode = AppSettings.GetString("HtmlTagValidateMode");
            if (String.IsNullOrEmpty(validateMode)) validateMode = "Escape";

            ValidateTagMode tagValiteMode = ValidateTagMode.Escape;
            validateMode = validateMode.ToLower();
            if (validateMode == "filter") tagValiteMode = ValidateTagMode.Filter;
            else if (validateMode == "default") tagValiteMode = ValidateTagMode.Default;
            else if (validateMode == "error") tagValiteMode = ValidateTagMode.Error;

            return ValidateHTML(html, tagValiteMode);
        }

        /// <summary>
        /// 验证Html内容
        /// </summary>
        /// <param name="html">需要验证的Html内容</param>
        /// <param name="validateMode">验证模式</param>
        /// <returns>验证后的Html内容</returns>
        public static String ValidateHTML(String html, ValidateTagMode validateMode)
        {
            if (String.IsNullOrEmpty(html)) return String.Empty;

            //Default模式
            if (validateMode == ValidateTagMode.Default)
            {
                // Default mode returns the input exactly as given.
                return html;
            }

            //黑名单验证
            if (validateMode == ValidateTagMode.Error)
            {
                // Error mode throws on the first blacklisted tag that IsMatchTag finds. If there
                // is no blacklist, or nothing matches, the input comes back unchanged, because
                // neither the Escape branch nor the Filter branch below runs for this mode.
                String blackList = AppSettings.GetString("BlackList");
                if (String.IsNullOrEmpty(blackList)) return html;
                // List entries are used exactly as written, with no trimming, so "script, iframe"
                // yields the tag name " iframe" with a leading space.
                String[] aryTag = blackList.Split(',');

                foreach (String tag in aryTag)
                {
                    if (IsMatchTag(html, tag))
                    {
                        throw new Exception("输入内容包含不允许的标签或属性");
                    }
                }
            }


            //转换字符
            if (validateMode == ValidateTagMode.Escape)
            {
                // A missing or empty WhiteList leaves the whole input encoded.
                String whiteList = AppSettings.GetString("WhiteList");

                // The whole input is encoded first, and then only whitelisted tags in their bare
                // form are restored. With WhiteList "b", "<b>x</b><i>" becomes
                // "<b>x</b>&lt;i&gt;". Tags with attributes stay encoded.
                StringBuilder sbHtml = new StringBuilder(HttpUtility.HtmlEncode(html));
                if (!String.IsNullOrEmpty(whiteList))
                {
                    String[] aryTag = whiteList.Split(',');

                    foreach (String tag in aryTag)
                    {
                        // StringBuilder.Replace works on the encoded text and compares ordinally.
                        // Only the exact lower-level forms &lt;tag&gt; and &lt;/tag&gt; are
                        // restored, and the case must match the whitelist entry, unlike the
                        // regex-based checks.
                        sbHtml.Replace(String.Format("&lt;{0}&gt;", tag), String.Format("<{0}>", tag));
                        sbHtml.Replace(String.Format("&lt;/{0}&gt;", tag), String.Format("</{0}>", tag));
                    }
                }

                html = sbHtml.ToString();
            }
            else if (validateMode == ValidateTagMode.Filter)  //过滤
            {
                String blackList = AppSettings.GetString("BlackList");
                // With no blacklist, Filter mode also returns the input unchanged.
                if (String.IsNullOrEmpty(blackList)) return html;
                String[] aryTag = blackList.Split(',');

                foreach (String tag in aryTag)
                {
                    // Each blacklisted element is removed with its content, case-insensitively,
                    // from its opening tag up to the nearest closing tag. An opening tag without a
                    // matching close is left as it is. Example with BlackList "iframe": "a<iframe
                    // src=x>y</iframe>b" becomes "ab".
                    html = StripTags(html, new String[] { String.Format(@"<{0}((.|\n)*?)</{0}>", tag) });
                }
            }

            return html;
        }
    }
}
