/*
 * Builds an executable script tree from XML read from a file, an embedded resource, a URL, a
 * string or a stream. Every entry point funnels into DoParse, which configures the XmlTextReader
 * and turns any failure into a ScriptException located at the reader's current node. InternalParse
 * walks the nodes and drives StartElement, Characters and EndElement. These share per-parse state:
 * textBuffer holds text not yet emitted, scriptStack the enclosing blocks, tagScriptStack the open
 * tags, and script and tagScript the current block and tag. Elements whose namespace maps to a tag
 * library become library tags; all others become static tags.
 */
using Galbenia.Web.Common;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;

namespace Galbenia.Web.Script.Internal
{
    internal class Parser
    {
        /// <summary>
        /// Supplies the namespace-to-tag-library mapping that CreateTag looks up.
        /// </summary>
        private ScriptContext context = new ScriptContext();
        private IExpressionFactory expressionFactory = new GalbeniaExpressionFactory();
        private Stack<ScriptBlock> scriptStack = new Stack<ScriptBlock>();
        private Stack<TagScript> tagScriptStack = new Stack<TagScript>();
        private ScriptBlock script;
        private TagScript tagScript;
        /// <summary>
        /// Collects text between tags until the next start or end tag flushes it into the current
        /// block.
        /// </summary>
        private StringBuilder textBuffer;
        private XmlTextReader xmlTextReader;
        /// <summary>
        /// Goes into the locations of tags and exceptions. The file and resource entry points set
        /// it; the Filename setter covers the other entry points.
        /// </summary>
        private string filename;

        public ScriptContext Context
        {
            get { return context; }
            set { context = value; }
        }

        public string Filename
        {
            set { this.filename = value; }
        }

        public IScript Parse(string filename)
        {
            // Relative paths resolve against the application base directory, so "scripts/page.xml"
            // is opened under AppDomain.CurrentDomain.BaseDirectory. FileShare.Read lets other
            // readers open the file at the same time.
            this.filename = Path.IsPathRooted(filename) ? filename : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, filename);
            using (Stream stream = new FileStream(this.filename, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                return Parse(stream);
            }
        }

        public IScript ParseResource(string resourcePath)
        {
            // Locations for resource scripts carry the resource path in URL form.
            this.filename = new Url(resourcePath).ToString();
            using (Stream stream = ResourceUtils.LoadResourceStream(resourcePath))
            {
                return Parse(stream);
            }
        }

        public IScript Parse(Url url)
        {
            // Only File and Resource URLs are handled. Any other scheme throws with the URL in the
            // message.
            switch (url.Scheme)
            {
                case UrlScheme.File:
                    return Parse(url.LocalPath);
                case UrlScheme.Resource:
                    return ParseResource(url.LocalPath);
                default:
                    throw new ScriptException("不支持的URL：" + url);
            }
        }

        public IScript ParseText(string script)
        {
            using (StringReader reader = new StringReader(script))
            {
                return DoParse(new XmlTextReader(reader));
            }
        }

        public IScript Parse(Stream stream)
        {
            return DoParse(new XmlTextReader(stream));
        }

        private IScript DoParse(XmlTextReader reader)
        {
            try
            {
                // DoParse owns the reader and disposes it whether parsing succeeds or fails.
                using (reader)
                {
                    // The reader skips whitespace-only nodes outside xml:space="preserve", and the
                    // switch below ignores the ones it still reports, so indentation between
                    // elements never reaches the script.
                    reader.WhitespaceHandling = WhitespaceHandling.Significant;
                    reader.Normalization = true;
                    // A null resolver leaves external DTDs and entities unresolved.
                    reader.XmlResolver = null;
                    return InternalParse(reader);
                }
            }
            catch (Exception e)
            {
                // Wraps every exception, including those thrown by tag libraries during element
                // handling, with the current file, node name and position.
                throw CreateScriptException(e);
            }
        }

        private IScript InternalParse(XmlTextReader reader)
        {
            // Kept in a field so CreateScriptException can read the position at the time of a
            // failure.
            this.xmlTextReader = reader;
            StartDocument();
            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        {
                            string namespaceURI = reader.NamespaceURI;
                            string localName = reader.LocalName;
                            string qualifiedName = reader.Name;
                            // Name, position and emptiness are read before moving to the
                            // attributes. Once the reader sits on an attribute node, it reports
                            // that node's values instead.
                            bool empty = reader.IsEmptyElement;
                            int line = reader.LineNumber;
                            int pos = reader.LinePosition;
                            XmlAttributes attrs = new XmlAttributes();
                            if (reader.MoveToFirstAttribute())
                            {
                                do
                                {
                                    attrs.Add(reader.Name, reader.Value);
                                }
                                while (reader.MoveToNextAttribute());
                            }

                            StartElement(namespaceURI, localName, qualifiedName, line, pos, attrs);
                            // A self-closing element produces no EndElement node, so its end is
                            // handled here to keep both stacks balanced.
                            if (empty)
                            {
                                EndElement(qualifiedName);
                            }
                            break;
                        }
                    case XmlNodeType.EndElement:
                        {
                            EndElement(reader.Name);
                            break;
                        }
                    case XmlNodeType.Text:
                    case XmlNodeType.CDATA:
                        {
                            // Text and CDATA are appended alike, and both are parsed as
                            // expressions when flushed.
                            Characters(reader.Value);
                            break;
                        }
                    case XmlNodeType.Attribute:
                        break;
                    case XmlNodeType.Whitespace:
                        break;
                    case XmlNodeType.SignificantWhitespace:
                        break;
                }
            }
            EndDocument();
            return script;
        }

        private void StartDocument()
        {
            // Every parse starts by resetting this state. One Parser can be reused for several
            // documents in turn, but it holds only one parse's state at a time.
            this.script = new ScriptBlock();
            this.textBuffer = new StringBuilder();
            this.tagScript = null;

            this.scriptStack.Clear();
            this.tagScriptStack.Clear();
        }

        private void EndDocument()
        {
            this.textBuffer = null;
        }

        private void StartElement(String namespaceURI, String localName, String qName, int lineNumber, int linePosition, XmlAttributes attributes)
        {
            if (namespaceURI == null)
            {
                namespaceURI = "";
            }

            // A library tag takes precedence. A static tag is built when the namespace has no
            // library or the library does not know the local name.
            TagScript tagScript = CreateTag(namespaceURI, localName, attributes);
            if (tagScript == null)
            {
                tagScript = CreateStaticTag(namespaceURI, localName, qName, attributes);
            }
            // The new tag becomes current and is pushed right away, so EndElement pops exactly one
            // entry per element.
            this.tagScript = tagScript;
            this.tagScriptStack.Push(tagScript);
            if (tagScript != null)
            {
                tagScript.Filename = filename;
                tagScript.LocalName = localName;
                tagScript.Location = new Location(filename, qName, lineNumber, linePosition);
                // Pending text is emitted before the tag to keep document order. For "Total:
                // <x:sum/>", the text "Total: " lands ahead of the tag in the same block.
                if (textBuffer.Length > 0)
                {
                    AddTextScript(textBuffer.ToString());
                    textBuffer.Length = 0;
                }

                script.AddScript(tagScript);

                // The parent block is saved, and a fresh block becomes both the current target and
                // the tag's body. Child content goes inside the tag until EndElement restores the
                // parent.
                scriptStack.Push(script);
                script = new ScriptBlock();
                tagScript.TagBody = script;
            }
            else
            {
                textBuffer.Append("<");
                textBuffer.Append(qName);                   
                foreach (string attrName in attributes)
                {
                    string attrValue = attributes[attrName];
                    textBuffer.Append(" ").Append(attrName).Append("=").Append("\"").Append(attrValue).Append("\"");
                }
                textBuffer.Append(">");
            }
        }

        private void Characters(String text)
        {
            textBuffer.Append(text);
        }

        private void EndElement(String qName)
        {
            tagScript = tagScriptStack.Pop();
            if (tagScript != null)
            {
                // Text inside the element is flushed into the tag's body before the parent block
                // is restored.
                if (textBuffer.Length > 0)
                {
                    AddTextScript(textBuffer.ToString());
                    textBuffer.Length = 0;
                }

                script = scriptStack.Pop();
            }
            else
            {
                textBuffer.Append("</").Append(qName).Append(">");
            }
            // The current tag falls back to the enclosing open tag, so a following sibling gets
            // the right Parent in ConfigureTagScript.
            if (tagScriptStack.Count == 0)
            {
                tagScript = null;
            }
            else
            {
                tagScript = tagScriptStack.Peek();
            }
        }

        protected TagScript CreateTag(String namespaceURI, String localName, XmlAttributes attributes)
        {
            // Returns null when the namespace has no library, and also when the library returns no
            // tag for the local name.
            TagLibrary library = context.GetTagLibrary(namespaceURI);
            if (library != null)
            {
                TagScript tag = library.CreateTagScript(localName);
                if (tag != null)
                {
                    ConfigureTagScript(tag);
                    // The raw attribute set is kept on the tag alongside the parsed expressions.
                    tag.XmlAttributes = attributes;
                    foreach (string attrName in attributes)
                    {
                        string attrValue = attributes[attrName];
                        // Each attribute value is parsed as an expression. When the parse returns
                        // null, the raw text is kept as a constant.
                        IExpression expr = CompositeExpression.Parse(attrValue, expressionFactory);
                        if (expr == null)
                        {
                            expr = new ConstantExpression(attrValue);
                        }
                        tag.AddAttribute(attrName, expr);
                    }
                }
                return tag;
            }
            return null;
        }

        protected TagScript CreateStaticTag(String namespaceURI, String localName, String qName, XmlAttributes attributes)
        {
            // The factory keeps the namespace, local and qualified names of the element it
            // reproduces.
            StaticTagScript tagScript = new StaticTagScript(new StaticTagFactory(namespaceURI, localName, qName));
            ConfigureTagScript(tagScript);
            foreach (string attrName in attributes)
            {
                string attrValue = attributes[attrName];
                IExpression expr = CompositeExpression.Parse(attrValue, expressionFactory);
                tagScript.AddAttribute(attrName, expr);
            }
            return tagScript;
        }

        protected void ConfigureTagScript(TagScript tagScript)
        {
            // Called before StartElement updates this.tagScript, so the parent is the enclosing
            // tag, or null at the top level.
            tagScript.Parent = this.tagScript;
        }

        protected void AddTextScript(String text)
        {
            // Text is parsed the same way as attribute values, then expanded into script nodes in
            // the current block.
            IExpression expr = CompositeExpression.Parse(text, expressionFactory);
            AddExpressionScript(this.script, expr);
        }

        protected ScriptException CreateScriptException(Exception e)
        {
            return CreateScriptException(e.Message, e);
        }

        protected ScriptException CreateScriptException(String message, Exception innerException)
        {
            ScriptException e = new ScriptException(message, innerException);
            if (this.xmlTextReader != null)
            {
                // The location comes from the node the reader is on when the exception is created.
                // Without a reader, no location is set.
                e.Location = new Location(this.filename, this.xmlTextReader.Name, this.xmlTextReader.LineNumber, this.xmlTextReader.LinePosition);
            }
            return e;
        }


        /// <summary>
        /// Constants become plain text, and null constants are dropped. A composite expression
        /// becomes a nested block whose parts are added recursively in order. Any other expression
        /// becomes an evaluated node. For example, a composite of a constant and one other
        /// expression yields a block holding a TextScript, then an ExpressionScript.
        /// </summary>
        protected void AddExpressionScript(ScriptBlock script, IExpression expression)
        {
            if (expression is ConstantExpression)
            {
                ConstantExpression constExpr = (ConstantExpression)expression;
                object value = constExpr.Value;
                if (value != null)
                {
                    script.AddScript(new TextScript(value.ToString()));
                }
            }
            else if (expression is CompositeExpression)
            {
                CompositeTextScriptBlock block = new CompositeTextScriptBlock();
                script.AddScript(block);
                CompositeExpression compExpr = (CompositeExpression)expression;
                foreach (IExpression expr in compExpr.Expressions)
                {
                    AddExpressionScript(block, expr);
                }
            }
            else
            {
                script.AddScript(new ExpressionScript(expression));
            }
        }
    }
}
