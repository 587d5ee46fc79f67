/*
 * Represents an element with no tag class of its own. The factory makes one StaticTag per use from
 * the namespace, local name and prefixed name fixed when the factory was built. Attributes are
 * collected through SetAttribute, and DoTag writes the begin tag, then the attributes, then the
 * body, then the end tag, in that order.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Galbenia.Web.Script.Internal {
    /// <summary>
    /// 没有对应标签类的元素（如普通 HTML 元素）：按原样输出元素、属性与内容。
    /// 属于某个标签库的命名空间时，运行时先交给该标签库换成动态标签。
    /// </summary>
    internal sealed class StaticTag : DynaTag {
        private readonly string uri;
        private readonly string localName;
        private readonly string qName;
        /// <summary>
        /// A list rather than a dictionary, so attributes are written in the order they were first
        /// set; each lookup is a linear scan.
        /// </summary>
        private readonly List<KeyValuePair<string, object>> attributes = new List<KeyValuePair<string, object>>();

        public StaticTag(string uri, string localName, string qName) {
            this.uri = uri;
            this.localName = localName;
            this.qName = qName;
        }

        /// <summary>元素的命名空间</summary>
        public string Uri {
            get { return uri; }
        }

        public string LocalName {
            get { return localName; }
        }

        /// <summary>带前缀的元素名，输出时使用</summary>
        public string QName {
            get { return qName; }
        }

        /// <summary>
        /// Attributes keep their order; setting one again replaces its value.
        /// </summary>
        public override void SetAttribute(string name, object value) {
            for (int i = 0; i < attributes.Count; i++) {
                // Names compare ordinally, so "Class" and "class" are kept as separate attributes.
                if (string.Equals(attributes[i].Key, name, StringComparison.Ordinal)) {
                    // Replacing in place keeps the attribute at its first position.
                    attributes[i] = new KeyValuePair<string, object>(name, value);
                    return;
                }
            }
            attributes.Add(new KeyValuePair<string, object>(name, value));
        }

        public override void DoTag(HtmlTextWriter writer) {
            writer.WriteBeginTag(qName);
            foreach (KeyValuePair<string, object> pair in attributes) {
                // A null value skips the attribute entirely; other values are formatted with the
                // invariant culture, so 1.5 is written as "1.5" in any locale.
                if (pair.Value != null)
                    writer.WriteAttribute(pair.Key, Convert.ToString(pair.Value, CultureInfo.InvariantCulture));
            }
            // The body is rendered after every attribute has been written and before the end tag.
            InvokeBody(writer);
            writer.WriteEndTag();
        }
    }

    /// <summary>
    /// 为 StaticTagScript 创建 StaticTag。
    /// </summary>
    internal sealed class StaticTagFactory : ITagFactory {
        private readonly string uri;
        private readonly string localName;
        private readonly string qName;

        public StaticTagFactory(string uri, string localName, string qName) {
            this.uri = uri;
            this.localName = localName;
            this.qName = qName;
        }

        public ITag CreateTag(string name, XmlAttributes attributes) {
            // The name and attributes passed in are unused; each call returns a new tag with an
            // empty attribute list.
            return new StaticTag(uri, localName, qName);
        }
    }
}
