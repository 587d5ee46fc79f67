/*
 * Builds HTML markup in a caller-supplied StringBuilder through paired begin and end calls. A
 * begin call writes only "<tag" and leaves the start tag open so attribute calls can follow; the
 * next text or child element writes the closing ">". A stack of open elements records which tag to
 * end and whether it got child elements. That decides between a self-closing " />", an explicit
 * empty pair, or an end tag indented to match its start. Begin and end calls must nest exactly,
 * and IsHtml5 switches the doctype and several head elements between XHTML and HTML5 forms.
 */
using System;
using System.Text;
using System.Drawing;
using System.Collections;
using System.Collections.Generic;
using System.Web;

namespace Galbenia.Web.Script
{
    /// <summary>
    /// 提供 Html 基础控件可以呈现标记内容的格式设置功能，并便于将数据流式传输到客户端.
    /// </summary>
    public class HtmlTextWriter
    {
        #region Validation
        /// <summary>
        /// One open element on the stack. HasChildren turns true when another begin tag opens
        /// beneath it (text does not count), and it moves the end tag onto its own indented line.
        /// </summary>
        private class HtmlNode
        {
            internal string TagName;
            internal bool HasChildren;
        }

        /// <summary>
        /// When true, begin tags are prefixed with as many spaces as the nesting depth and line
        /// breaks follow tags. It is fixed at construction.
        /// </summary>
        private bool indenting;
        /// <summary>
        /// Receives all output. When it is null, every write is dropped.
        /// </summary>
        private StringBuilder buffer = null;

        /// <summary>
        /// Tags that still get an explicit end tag when ended with no content, e.g.
        /// "&lt;div&gt;&lt;/div&gt;". Any other tag ended while its start tag is open self-closes,
        /// e.g. "&lt;input ... /&gt;".
        /// </summary>
        private static readonly string[] EndTags = new string[] { "div", "tr", "td", "span", 
            "textarea", "form", "iframe", "object", "table"};

        /// <summary>
        /// True from a begin tag until the next write closes it with "&gt;". Attributes are
        /// accepted only while it is true.
        /// </summary>
        private bool _newElem;
        private Stack<HtmlNode> nodeStack = new Stack<HtmlNode>();
        /// <summary>
        /// Current indent in spaces: raised by 2 per begin tag and lowered by 2 per end tag, so a
        /// third-level tag starts 4 spaces in.
        /// </summary>
        private int _depth;

        #endregion

        #region Code
        /// <summary>
        /// Writes into buffer without indenting.
        /// </summary>
        public HtmlTextWriter(StringBuilder buffer)
            : this(buffer, false)
        {
        }

        public HtmlTextWriter(StringBuilder buffer, bool indenting)
        {
            this.buffer = buffer;
            this.indenting = indenting;
        }

        /// <summary>
        /// Selects HTML5 output: the short doctype, a meta charset element, name= instead of
        /// http-equiv in WriteMeta, and no type attribute on stylesheet links and script includes.
        /// </summary>
        public bool IsHtml5
        {
            get;
            set;
        }

        /// <summary>
        /// 具有缩进
        /// </summary>
        public bool Indenting
        {
            get { return indenting; }
        }

        internal string Buffer
        {
            get { return buffer.ToString(); }
        }

        internal string PageId
        {
            get;
            set;
        }

        /// <summary>
        /// Raw append with no start-tag closing, escaping or indentation. Anything that may follow
        /// an open start tag goes through WriteText instead.
        /// </summary>
        public void Write(string str)
        {
            if (buffer != null)
            {
                buffer.Append(str);
            }
        }

        private void Write(string str, int depth)
        {
            // Indents only when indenting is on; with depth 4, "<td" becomes "    <td".
            Write(indenting ? new String(' ', depth) + str : str);
        }

        public void WriteText(string str)
        {
            // Closes a pending start tag with ">" and no line break. The text is then appended
            // as-is, so markup characters in it reach the output unchanged; XMLQuote can escape
            // them first.
            AttrCheck(false);
            Write(str);
        }

        public void WriteTextFormat(string format, params object[] args)
        {
            // The formatted string goes through WriteText, so it also closes a pending start tag.
            WriteText(string.Format(format, args));
        }

        public void WriteLine()
        {
            // Always writes a line break, whatever the indenting setting, unlike the breaks placed
            // around tags.
            Write(Environment.NewLine);
        }

        public void WriteSpace(int count)
        {
            // A count of zero or less writes nothing; 3 writes three &nbsp; entities.
            for (var i = 0; i < count; i++)
            {
                WriteText("&nbsp;");
            }
        }

        private void WriteNewLine(bool newLine)
        {
            // Line breaks around tags appear only when indenting, so a non-indenting writer
            // produces markup on a single line.
            if (newLine && indenting) WriteLine();
        }

        private void AttrCheck(bool newLine)
        {
            // Finishes an open start tag with ">" and an optional line break. Clearing _newElem
            // afterwards makes any later attribute write throw.
            if (_newElem)
            {
                Write(">");
                WriteNewLine(newLine);
            }
            _newElem = false;
        }

        private static string AttributeQuote(string value)
        {
            // Only double quotes are replaced, because the value is wrapped in double quotes;
            // every other character passes through.
            return value.IndexOf('"') < 0 ? value : value.Replace("\"", "&quot;");
        }

        /// <summary>
        /// 写入XML文本转义
        /// &lt;& &gt; &lt; &apos; &quot;
        /// </summary>
        public static string XMLQuote(string value)
        {
            // Null or empty input is returned as is. Otherwise each listed character becomes an
            // entity: "a<b" followed by a newline yields "a&lt;b&#xA;". Every other character is
            // copied unchanged.
            if (string.IsNullOrEmpty(value)) return value;

            var buffer = new StringBuilder();
            foreach(var ch in value)
            {
                switch (ch)
                {
                    case '<':
                        buffer.Append("&lt;");
                        break;
                    case '>':
                        buffer.Append("&gt;");
                        break;
                    case '&':
                        buffer.Append("&amp;");
                        break;
                    case '"':
                        buffer.Append("&quot;");
                        break;
                    case '\r':
                        buffer.Append("&#xD;");
                        break;
                    case '\n':
                        buffer.Append("&#xA;");
                        break;
                    case '\t':
                        buffer.Append("&#x9;");
                        break;
                    default:
                        buffer.Append(ch);
                        break;
                }
            }

            return buffer.ToString();
        }

        private void DoWriteBeginTag(string tagName, int depth, bool newLine)
        {
            // Closes the parent's pending start tag first, adding a line break when newLine is
            // set, so the child starts on a fresh line.
            AttrCheck(newLine);
            Write("<" + tagName, depth);

            // _depth rises after "<tag" is written at the passed depth, so children indent 2 more
            // than this tag.
            _depth += 2;
            HtmlNode node;
            if (nodeStack.Count > 0)
            {
                node = nodeStack.Peek();
                // Marks the parent as having an element child; this later gives the parent's end
                // tag its own indented line.
                if (!node.HasChildren)
                {
                    node.HasChildren = true;
                }
            }
            node = new HtmlNode();
            node.TagName = tagName;
            node.HasChildren = false;
            nodeStack.Push(node);

            // Leaves the start tag open so that attribute calls can follow.
            _newElem = true;
        }

        private void DoWriteEndTag(int depth, bool newLine)
        {
            // Ending with nothing open throws InvalidOperationException.
            if (nodeStack.Count == 0)
            {
                throw new InvalidOperationException();
            }

            var node = nodeStack.Pop();
            var endTag = "</" + node.TagName + ">";

            // The start tag is still open, so the element got no text or children. EndTags members
            // become "<td></td>"; others become "<br />".
            if (_newElem)
            {
                if (Array.IndexOf<string>(EndTags, node.TagName) >= 0)
                {
                    Write(">" + endTag);
                }
                else
                {
                    Write(" />");
                }
            }
            else
            {
                // An element with child elements gets its end tag at depth - 2, the indent of its
                // start tag. After text it follows directly with no indent. Trace with indenting,
                // a div holding an empty span: "<div>", newline, "  <span></span>", newline,
                // "</div>", newline.
                depth = node.HasChildren ? depth - 2 : 0;
                Write(endTag, depth);
            }

            // Every branch adds the line break after the end tag. The element is then closed and
            // the indent drops by 2.
            WriteNewLine(newLine);
            _newElem = false;
            _depth -= 2;
        }

        public void WriteBeginTag(string tagName)
        {
            // Indents at the current depth and breaks the line after the parent's ">" when that
            // start tag is still open.
            DoWriteBeginTag(tagName, _depth, true);
        }


        /// <summary>
        ///写入非开放性结束标签
        /// <code>
        ///    &lt;/body&gt;&#10;
        /// </code>
        /// </summary>
        public void WriteEndTag()
        {
            // Ends whichever element was begun last, not a named one, so begin and end calls must
            // nest exactly.
            DoWriteEndTag(_depth, true);
        }

        /// <summary>
        /// 编写属性.
        /// </summary>
        /// <remarks>
        /// 编写一个属性.  属性与标签不同，在
        /// <see cref="WriteBeginTag"/> 与 <see cref="WriteEndTag"/> 中我们执行了附加操作，
        /// 在此方法执行前，我们需要保证在 左标签与右标签 之间，即要先打开左标签后才能呈现属性，打开一个左标签后，
        /// 右标签可以从那时起的任何时间呈现，WriteBeginTag 与 WriteEndTag 成对管理.
        /// <para>
        /// 用此方法呈现的属性会被添加上双引号.
        /// </para>
        /// </remarks>
        ///
        /// <seealso cref="WriteBeginTag"/>
        /// <seealso cref="WriteEndTag"/>
        ///
        /// <param name="name">写入的属性名称值. </param>
        /// <param name="value">写入的属性值.</param>
        public void WriteAttribute(string name, string value)
        {
            // A null or empty value skips the attribute before the name is checked, so optional
            // attributes can be passed through unconditionally. A null name throws from Trim, and
            // a blank one throws ArgumentNullException.
            if (string.IsNullOrEmpty(value)) return;

            name = name.Trim();
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name");
            }

            var str = " " + name + "=\"" + AttributeQuote(value) + "\"";
            // Accepted only while the newest start tag is still open. After text, a child element
            // or an end tag, this throws.
            if (nodeStack.Count <= 0 || !_newElem)
            {
                throw new InvalidOperationException(string.Format("写属性{0} 时标签已完成", str));
            }
            Write(str);
        }


        /// <summary>
        /// 编写一个整型属性值.
        /// </summary>
        /// <seealso cref="WriteAttribute(string, string)"/>
        public void WriteAttribute(string name, int value)
        {
            // Integers never produce an empty string, so 0 is still written, e.g. border="0".
            WriteAttribute(name, value.ToString());
        }

        /// <summary>
        /// 编写一个布尔型属性值.
        /// </summary>
        /// <seealso cref="WriteAttribute(string, string)"/>
        public void WriteAttribute(string name, bool value)
        {
            // Booleans are written as the strings "true" and "false".
            WriteAttribute(name, value ? "true" : "false");
        }

        /// <summary>
        /// 写入文档类型声明与 html 左标签.
        /// </summary>
        /// <remarks>
        /// 默认是 XHTML，<see cref="IsHtml5"/> 为 true 时写入 HTML5 文档类型.
        /// </remarks>
        public void WriteBeginHtml()
        {
            // The doctype and html tag are written raw, outside the element stack and depth. They
            // do not count as open elements, and WriteEndHtml must be called separately. With
            // indenting, each is followed by a line break.
            if (!IsHtml5)
            {
                Write(Tags.HtmlDocType);
                WriteNewLine(true);
                Write(Tags.BeginHtml);
                WriteNewLine(true);
            }
            else
            {
                Write(Tags.Html5DocType);
                WriteNewLine(true);
                Write(Tags.BeginHtml5);
                WriteNewLine(true);
            }
        }

        public void WriteEndHtml()
        {
            // Raw end tag that does not touch the element stack, so elements still open stay open.
            Write(Tags.EndHtml);
        }

        /// <summary>
        /// 写入Body左标签
        /// <code>
        ///   &lt;body.&gt;
        /// </code>
        /// </summary>
        public void WriteBeginBody()
        {
            WriteBeginTag(Tags.Body);
        }

        public void WriteBeginHead()
        {
            WriteBeginTag(Tags.Head);
        }

        /// <summary>
        /// 写入页面标题
        /// </summary>
        /// <param name="title">标题文本</param>
        public void WriteTitle(string title)
        {
            // Produces "<title>text</title>" on one line. An empty title still gives an explicit
            // pair, because WriteText closes the start tag.
            WriteTag(Tags.Title, title);
        }

        /// <summary>
        /// 写入页面编码
        /// </summary>
        /// <param name="charset">文档类型，utf-8, gb2312</param>
        public void WriteContentType(string charset)
        {
            // A null or empty charset writes nothing. XHTML output gets an http-equiv Content-Type
            // meta; HTML5 gets <meta charset="..." />.
            if (!string.IsNullOrEmpty(charset))
            {
                if (!IsHtml5)
                {
                    WriteMeta("Content-Type", "text/html; charset=" + charset);
                }
                else
                {
                    WriteBeginTag("meta");
                    WriteAttribute("charset", charset);
                    WriteEndTag();
                }
            }
        }

        public void WriteMeta(string name, string value)
        {
            WriteBeginTag("meta");
            // The key attribute switches with IsHtml5: http-equiv for XHTML, name for HTML5.
            WriteAttribute(!IsHtml5 ? "http-equiv" : "name", name);
            WriteAttribute("content", value);
            WriteEndTag();
        }

        /// <summary>
        /// 输入CSS固定连接语句
        /// </summary>
        public void WriteCssLink(string href)
        {
            // link is not in EndTags, so this ends as a self-closing "<link ... />". An empty href
            // leaves out the href attribute.
            WriteBeginTag("link");
            if (!IsHtml5)
            {
                WriteAttribute("type", "text/css");
            }
            WriteAttribute("rel", "stylesheet");
            WriteAttribute("href", href);
            WriteEndTag();
        }

        /// <summary>
        /// 包含js javascript脚本
        /// <code>
        ///     &lt;script src="src1"&gt;&lt;/script&gt;
        /// </code>
        /// </summary>
        public void WriteScriptInclude(string src)
        {
            WriteBeginTag("script");
            WriteSrcAttribute(src);
            if (!IsHtml5)
            {
                WriteAttribute("type", "text/javascript");
            }
            // script is not in EndTags, so closing the start tag here makes the element end as
            // "<script ...></script>" instead of self-closing. The end tag follows on the same
            // line.
            WriteText("");
            WriteEndInlineTag();
        }

        /// <summary>
        /// 写入js javascript脚本
        /// <code>
        ///     &lt;script&gt;
        /// </code>
        /// </summary>
        public void WriteBeginScript()
        {
            // Leaves the script element open on the stack for script text. A later end call writes
            // "</script>" because the start tag is already closed.
            WriteBeginTag("script");
            WriteText(""); //这段代码去掉会导致左右标签是隔行
            WriteNewLine(true);
        }
        public void WriteBeginVBScript()
        {
            // The language attribute must be written before WriteText closes the start tag.
            WriteBeginTag("script");
            WriteAttribute("language", "vbscript");
            WriteText(""); //这段代码去掉会导致左右标签是隔行
            WriteNewLine(true);
        }

        /// <summary>
        /// 写入style左标签，css。style标签只有那两个属性：type和media.除此之外，HTML4.0和XHTML中不再有其它属性。
        /// <TABLE border="0" cellSpacing="0" cellPadding="2">
        /// <TR className="KlineHeadBg">
        /// <TD width="100">属性</TD>
        /// <TD>值</TD></TR>
        /// <TR className="KlineResultBg01">
        /// <TD>type</TD>
        /// <TD><EM>content-type </EM>（必填） </TD></TR>
        /// <TR className="KlineResultBg02">
        /// <TD>media</TD>
        /// <TD height="10"><EM>media_query</EM></TD></TR></TABLE>
        /// </summary>
        public void WriteBeginStyle()
        {
            // Unlike the link and script writers, always writes type="text/css", whatever IsHtml5
            // says.
            WriteBeginTag("style");
            WriteAttribute("type", "text/css");
            WriteText(""); //这段代码去掉会导致左右标签是隔行
            WriteNewLine(true);
        }

        public void WriteBeginIFrame()
        {
            // iframe, object, form, div, span, textarea, table, tr and td are in EndTags, so
            // ending them while empty still gives an explicit end tag.
            WriteBeginTag("iframe");
        }

        public void WriteBeginObject()
        {
            WriteBeginTag("object");
        }

        public void WriteBeginForm()
        {
            WriteBeginTag("form");
        }

        public void WriteBeginInput()
        {
            // input is not in EndTags, so ending it straight after its attributes gives "<input
            // ... />".
            WriteBeginTag("input");
        }

        public void WriteBeginTextArea()
        {
            WriteBeginTag("textarea");
        }

        public void WriteBeginButton()
        {
            WriteBeginTag("button");
        }
        public void WriteBeginSelect()
        {
            // select and option are not in EndTags. Ended with no content, they self-close; text
            // or child elements must come first to get an explicit end tag.
            WriteBeginTag("select");
        }
        public void WriteBeginOption()
        {
            WriteBeginTag("option");
        }

        public void WriteBeginDiv()
        {
            WriteBeginTag("div");

        }

        public void WriteBeginSpan()
        {
            WriteBeginTag("span");
        }

        public void WriteBeginTable()
        {
            WriteBeginTag("table");
        }

        public void WriteBeginTHead() {
            WriteBeginTag("thead");
        }

        /// <summary>
        /// 表格底部
        /// </summary>
        public void WriteBeginTFoot()
        {
            WriteBeginTag("tfoot");
        }

        public void WriteBeginTBody()
        {
            WriteBeginTag("tbody");
        }

        public void WriteBeginTr()
        {
            WriteBeginTag("tr");
        }

        public void WriteBeginTd()
        {
            WriteBeginTag("td");
        }

        public void WriteBeginImg()
        {
            WriteBeginTag("img");
        }

        public void WriteBeginA()
        {
            WriteBeginTag("a");
        }

        public void WriteIdAttribute(string value)
        {
            WriteAttribute(Attributes.Id, value);
        }

        public void WriteNameAttribute(string value)
        {
            WriteAttribute(Attributes.Name, value);
        }

        public void WriteClassAttribute(string value)
        {
            WriteAttribute("class", value);
        }

        public void WriteAlignAttribute(string value)
        {
            WriteAttribute("align", value);
        }
        public void WriteAlignAttribute(HAlign align)
        {
            // Left, and any value HAlignToString does not name, maps to an empty string, which
            // WriteAttribute skips, so no align attribute is written.
            WriteAlignAttribute(HAlignToString(align));
        }
        public void WriteAlignAttribute(HAlign align, bool defaultLeft)
        {
            // With defaultLeft false, the fallback is an explicit align="left".
            WriteAlignAttribute(HAlignToString(align, defaultLeft));
        }
        public void WriteVAlignAttribute(string value)
        {
            WriteAttribute(Attributes.VAlign, value);
        }
        public void WriteVAlignAttribute(VAlign align)
        {
            // Values other than Top and Bottom map to an empty string and are skipped.
            WriteVAlignAttribute(VAlignToString(align));
        }

        public void WriteTypeAttribute(string value)
        {
            WriteAttribute(Attributes.Type, value);
        }

        public void WriteValueAttribute(string value)
        {
            WriteAttribute(Attributes.Value, value);
        }

        public void WriteStyleAttribute(string value)
        {
            WriteAttribute("style", value);
        }

        public void WriteTitleAttribute(string value)
        {
            WriteAttribute("title", value);
        }

        public void WriteSrcAttribute(string value)
        {
            WriteAttribute("src", value);
        }

        public void WriteHrefAttribute(string value)
        {
            WriteAttribute(Attributes.Href, value);
        }

        public void WriteVisibleAttribute(bool visible)
        {
            // Visible elements get no attribute; hidden ones get style="display:none".
            if (!visible)
            {
                WriteStyleAttribute("display:none");
            }
        }

        public void WriteEnabledAttribute(bool value)
        {
            // Writes disabled="true" only when value is false; enabled elements get nothing.
            if (!value)
            {
                WriteAttribute(Attributes.Disabled, "true");
            }
        }

        /// <summary>
        /// 写入被选中属性
        /// </summary>
        public void WriteCheckedAttribute(bool value)
        {
            if (value)
            {
                WriteAttribute(Attributes.Checked, "true");
            }
        }

        public void WriteSizeAttribute(int value)
        {
            // Zero or negative sizes are skipped.
            if (value > 0)
            {
                WriteAttribute(Attributes.Size, value);
            }
        }

        /// <summary>
        /// 写入宽度属性
        /// </summary>
        public void WriteWidthAttribute(int value)
        {
            // Non-positive widths are skipped. The string overload writes any non-empty value,
            // such as "100%".
            if (value > 0)
            {
                WriteAttribute("width", value);
            }
        }

        /// <summary>
        /// 写入宽度属性
        /// </summary>
        public void WriteWidthAttribute(string value)
        {
            WriteAttribute("width", value);
        }

        /// <summary>
        /// 写入高度属性
        /// </summary>
        public void WriteHeightAttribute(int value)
        {
            // Non-positive heights are skipped, the same as widths.
            if (value > 0)
            {
                WriteAttribute("height", value);
            }
        }

        /// <summary>
        /// 写入高度属性
        /// </summary>
        public void WriteHeightAttribute(string value)
        {
            WriteAttribute("height", value);
        }

        public void WriteTabIndexAttribute(int value)
        {
            // Values of -1 and above are written; anything below -1 leaves the attribute out.
            if (value >= -1)
            {
                WriteAttribute(Attributes.TabIndex, value);
            }
        }

        public void WriteAccessKeyAttribute(char value)
        {
            // The char '\0' stands for no access key and writes nothing.
            if (value > 0)
            {
                WriteAttribute(Attributes.AccessKey, value.ToString());
            }
        }

        public void WriteReadOnlyAttribute(bool value)
        {
            if (value)
            {
                WriteAttribute(Attributes.ReadOnly, "true");
            }
        }

        public void WriteTableAttribute()
        {
            // Writes border, cellspacing and cellpadding all as "0".
            WriteTableAttribute(0, 0, 0);
        }

        /// <summary>
        /// 写入表格属性
        /// <para>table border="0" cellspacing="0" cellpadding="0"</para>
        /// <para>style='border-collapse:collapse'</para>
        /// </summary>
        public void WriteTableAttribute(bool borderCollapse)
        {
            // The style attribute comes after the three table attributes.
            WriteTableAttribute();
            if (borderCollapse)
            {
                WriteStyleAttribute("border-collapse:collapse");
            }
        }

        /// <summary>
        /// 写入表格属性
        /// </summary>
        public void WriteTableAttribute(int border, int cellSpacing, int cellPadding)
        {
            WriteAttribute(Attributes.Border, border);
            WriteAttribute(Attributes.CellSpacing, cellSpacing);
            WriteAttribute(Attributes.CellPadding, cellPadding);
        }

        public void WriteBeginInlineTag(string tagName) {
            // Writes no indent and no line break after an open parent start tag, so the element
            // continues the current line.
            DoWriteBeginTag(tagName, 0, false);
        }

        public void WriteEndInlineTag() {
            // Passing 2 makes the end-tag indent 0 in every case: depth - 2 when there were
            // children, 0 otherwise. This overload adds a line break when indenting.
            DoWriteEndTag(2, true);
        }

        public void WriteEndInlineTag(bool newLine) {
            DoWriteEndTag(2, newLine);
        }

        public void WriteBr()
        {
            // Begins at the current indent but ends inline. br is not in EndTags, so this writes
            // "<br />" followed by a line break.
            WriteBeginTag(Tags.Br);
            WriteEndInlineTag();
        }

        /// <summary>
        /// 写入Br标签
        /// <code>
        /// &lt;br&gt;
        /// </code>
        /// </summary>
        public void WriteInlineBr() {
            // No indent and no trailing line break, so the br stays inside the surrounding line.
            WriteBeginInlineTag(Tags.Br);
            WriteEndInlineTag(false);
        }

        /// <summary>
        /// 右边需要外加一个&lt;&#92;br&gt;
        /// <code>&lt;label  for="[forId]"&gt;[text]&lt;/label&gt;&lt;br&gt;</code>
        /// </summary>
        public void WriteLabel(string text, string forId, char accessKey, bool visible, string textColor)
        {
            // Always ends with a line break. No label style is passed, so only textColor can set
            // the style.
            WriteInlineLabel(text, forId, accessKey, visible, true, textColor, null);
        }

        public void WriteInlineLabel(string text, string forId, char accessKey, bool visible, bool newLine, string textColor, string labeStyle)
        {
            // label is not in EndTags, but the WriteText below always closes its start tag, so it
            // ends with an explicit "</label>" even when the text is empty.
            WriteBeginInlineTag(Tags.Label);
            if (!string.IsNullOrEmpty(forId))
            {
                // With forId "name", the label gets id="name_label" and for="name". Without a
                // forId, neither is written.
                WriteIdAttribute(forId + "_label");
                WriteAttribute(Attributes.For, forId);
            }

            WriteAccessKeyAttribute(accessKey);
            WriteVisibleAttribute(visible);

            // labeStyle takes precedence: when it is set, textColor is ignored.
            if (!String.IsNullOrEmpty(labeStyle))
            {
                WriteStyleAttribute(labeStyle);
            }
            else if (!string.IsNullOrEmpty(textColor))
            {
                WriteStyleAttribute("color:" + textColor);
            }
            WriteText(GetAccessKeyHtml(text, accessKey));
            WriteEndInlineTag(newLine);
        }

        /// <summary>
        /// 右边需要外加一个&lt;br&gt;
        /// <code>
        ///     &lt;img src="src" align="absbottom"&gt;&lt;/img&gt;
        /// </code>
        /// </summary>
        public void WriteInlineImage(string src)
        {
            WriteInlineImage(src, "absbottom");
        }

        public void WriteInlineImage(string src, string align)
        {
            // img is not in EndTags, so the result is "<img src="..." align="..." />". Without
            // src, both attributes are left out and "<img />" is written.
            WriteBeginInlineTag(Tags.Img);
            if (!String.IsNullOrEmpty(src))
            {
                WriteSrcAttribute(src);
                WriteAlignAttribute(align);
            }
            WriteEndInlineTag(false);
        }

        private static string GetUnderlineHtml(char accessKey)
        {
            return "<u>" + accessKey + "</u>";
        }

        private static string GetAccessKeyHtml(string text, char accessKey)
        {
            // A zero key leaves the text unchanged. Otherwise the first case-sensitive match is
            // underlined: "Save" with 'a' gives "S<u>a</u>ve". With no match, or null text, the
            // key is appended in parentheses: "save" with 'S' gives "save(<u>S</u>)".
            if (accessKey == 0)
            {
                return text;
            }
            if (text != null)
            {
                int pos = text.IndexOf(accessKey);
                if (pos >= 0)
                {
                    return text.Substring(0, pos) + GetUnderlineHtml(accessKey) + text.Substring(pos + 1);
                }
            }

            return text + "(" + GetUnderlineHtml(accessKey) + ")";
        }

        /// <summary>
        /// 写入文本，并为快捷键字符加下划线
        /// </summary>
        public void WriteText(string text, char accessKey)
        {
            WriteText(GetAccessKeyHtml(text, accessKey));
        }

        private void WriteTag(string tagName, string text)
        {
            // Begins at the current indent, writes the text straight after ">", and ends on the
            // same line followed by a line break.
            WriteBeginTag(tagName);
            WriteText(text);
            WriteEndInlineTag();
        }

        public void WriteBeginComment()
        {
            // Goes through WriteText, so an open start tag is closed first. The comment is not
            // tracked on the element stack and needs a matching WriteEndComment.
            WriteText("<!-- ");
        }

        public void WriteEndComment()
        {
            WriteText("-->");
            WriteLine();
        }

        private static class Attributes
        {
            public const string Type = "type";
            public const string Href = "href";
            public const string Id = "id";
            public const string Name = "name";
            public const string VAlign = "valign";
            public const string Value = "value";
            public const string Disabled = "disabled";
            public const string Checked = "checked";
            public const string Size = "size";
            public const string TabIndex = "tabindex";
            public const string AccessKey = "accesskey";
            public const string ReadOnly = "readonly";
            public const string For = "for";
            public const string CellSpacing = "cellspacing";
            public const string CellPadding = "cellpadding";
            public const string Border = "border";
        }

        private static class Tags
        {
            /// <summary>
            /// The doctype and html strings are written raw by WriteBeginHtml and WriteEndHtml; the
            /// tag names feed the begin helpers.
            /// </summary>
            internal const string HtmlDocType =
                    "<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" " +
                            "\"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">";

            internal const string BeginHtml = "<html xmlns=\"http://www.w3.org/1999/xhtml\">";
            internal const string Html5DocType =
                    "<!DOCTYPE html>";

            internal const string BeginHtml5 = "<html>";
            internal const string EndHtml = "</html>";
            public const string Title = "title";
            public const string Link = "link";
            public const string Script = "script";
            public const string Style = "style";
            public const string Body = "body";
            public const string Head = "head";
            public const string THead = "thead";
            public const string TBody = "tbody";
            public const string TFoot = "tfoot";
            public const string Br = "br";
            public const string Form = "form";
            public const string Input = "input";
            public const string TextArea = "textarea";
            public const string Button = "button";
            public const string Select = "select";
            public const string Option = "option";
            public const string Label = "label";
            public const string Img = "img";
            public const string IFrame = "iframe";
            public const string Object = "object";
        }

        #endregion

        /// <summary>
        /// Center and Right map to their names. For any other value, the result is "left" when
        /// defaultLeft is false and an empty string otherwise, which attribute writers skip.
        /// </summary>
        public static string HAlignToString(HAlign hAlign, bool defaultLeft) {
            switch (hAlign) {
                case HAlign.Center:
                    return "center";

                case HAlign.Right:
                    return "right";
            }
            return defaultLeft ? string.Empty : "left";
        }

        public static string HAlignToString(HAlign hAlign) {
            return HAlignToString(hAlign, true);
        }

        /// <summary>
        /// Values other than Top and Bottom return an empty string.
        /// </summary>
        public static string VAlignToString(VAlign vAlign) {
            switch (vAlign) {
                case VAlign.Top:
                    return "top";

                case VAlign.Bottom:
                    return "bottom";
            }
            return string.Empty;
        }

        /// <summary>
        /// Values not listed in the switch return an empty string, which attribute writers skip.
        /// </summary>
        public static string ImageAlignToString(ImageAlign hAlign) {
            switch (hAlign) {
                case ImageAlign.Left:
                    return "left";

                case ImageAlign.Right:
                    return "right";

                case ImageAlign.Top:
                    return "top";

                case ImageAlign.Middle:
                    return "middle";

                case ImageAlign.Bottom:
                    return "bottom";

                case ImageAlign.AbsMiddle:
                    return "absmiddle";

                case ImageAlign.AbsBottom:
                    return "absbottom";
            }
            return string.Empty;
        }
    }
}
