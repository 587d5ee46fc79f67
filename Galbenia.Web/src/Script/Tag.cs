/*
 * Base class for script tags that form a tree through Parent links. Each tag carries a body script
 * and the shared script context. DoTag renders the tag, and InvokeBody or GetBodyText runs the
 * body against that same context. Root is found by walking up to the topmost tag, and ancestor
 * lookup walks the same chain, matching by type.
 */
using System;
using System.Text;

namespace Galbenia.Web.Script
{
    /// <summary>
    /// 脚本标签基类。
    /// </summary>
    public abstract class Tag : ITag
    {
        protected ITag parent;
        private ITag root;
        protected IScript body;
        protected ScriptContext context;

        /// <summary>
        /// 执行标签。
        /// </summary>
        /// <param name="writer">输出器。</param>
        public abstract void DoTag(HtmlTextWriter writer);

        public ITag Parent
        {
            get
            {
                return parent;
            }
            set
            {
                parent = value;
            }
        }

        /// <summary>
        /// Computed once by climbing Parent links until a tag has no parent, then cached, so later
        /// Parent changes do not refresh it. The setter lets a tag adopt another tree's root
        /// without a parent chain.
        /// </summary>
        public ITag Root
        {
            get
            {
                if (root == null)
                {
                    ITag tag = this;
                    while (tag.Parent != null)
                    {
                        tag = tag.Parent;
                    }
                    root = tag;
                }
                return root;
            }
            set
            {
                root = value;
            }
        }

        public IScript Body
        {
            get
            {
                return body;
            }
            set
            {
                body = value;
            }
        }

        public ScriptContext Context
        {
            get
            {
                return context;
            }
            set
            {
                context = value;
            }
        }

        /// <summary>
        /// 执行标签体。
        /// </summary>
        /// <param name="writer">输出器。</param>
        public void InvokeBody(HtmlTextWriter writer)
        {
            // A tag without a body writes nothing.
            if (body != null)
            {
                body.Run(context, writer);
            }
        }

        /// <summary>
        /// 获得标签体输出的文本。
        /// </summary>
        /// <param name="indenting">是否缩进。</param>
        /// <param name="showNormalizeNewLine">是否规范换行符。</param>
        /// <returns>标签体文本。</returns>
        protected string GetBodyText(bool indenting, bool showNormalizeNewLine)
        {
            // Captures the body's output in a buffer instead of writing it to the caller's writer.
            // When normalization is on, bare "\n" is rewritten to Environment.NewLine. Then a
            // single leading NewLine is removed, so text that begins with a line break loses only
            // that first break.
            StringBuilder sb = new StringBuilder();
            InvokeBody(new HtmlTextWriter(sb, indenting));
            string text = sb.ToString();
            string newLine = Environment.NewLine;
            if (showNormalizeNewLine)
            {
                text = text.Replace("\n", newLine);
            }
            if (text.StartsWith(newLine))
            {
                text = text.Substring(newLine.Length);
            }
            return text;
        }

        protected string GetBodyText(bool indenting)
        {
            return GetBodyText(indenting, true);
        }

        /// <summary>
        /// Starts from the parent, so this tag itself never matches.
        /// </summary>
        protected ITag FindAncestorWithType(Type parentType)
        {
            return FindAncestorWithType(Parent, parentType);
        }

        /// <summary>
        /// 查找指定类型的祖先标签。
        /// </summary>
        /// <param name="from">起始标签。</param>
        /// <param name="tagType">标签类型。</param>
        /// <returns>找到的标签，找不到时返回 <b>null</b>。</returns>
        public static ITag FindAncestorWithType(ITag from, Type tagType)
        {
            // Walks upward starting with the given tag itself. IsInstanceOfType also accepts
            // subclasses and implementers of the requested type, and a null start returns null.
            for (; from != null; from = from.Parent)
            {
                if (tagType.IsInstanceOfType(from))
                {
                    return from;
                }
            }
            return null;
        }
    }
}
