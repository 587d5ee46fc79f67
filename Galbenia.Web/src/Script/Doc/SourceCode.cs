/*
 * Writes a tag's body text as formatted source markup. A subclass creates the formatter, line
 * numbers follow ShowLineNo (which starts on), and the result is written followed by a line break.
 */
using System;

using Galbenia.Common;


namespace Galbenia.Web.Script.Doc
{
    public abstract class SourceCode : LiteralTag
    {
        protected override void Render(HtmlTextWriter writer)
        {
            CodeToHtml.SourceFormat formatter = this.CreateFormatter();
            formatter.LineNumbers = showLineNo;
            String txt = GetBodyText(writer.Indenting, false);
            writer.WriteText(formatter.FormatCode(txt));
            writer.WriteLine();
        }

        protected abstract CodeToHtml.SourceFormat CreateFormatter();

        private bool showLineNo = true;
        public bool ShowLineNo
        {
            get { return showLineNo; }
            set { showLineNo = value; }
        }
    }
}
