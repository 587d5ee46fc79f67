/*
 * Exposes one boolean attribute, enableCompression, to the .NET configuration system. The static
 * property object is registered in the collection that Properties returns and is also the indexer
 * key in EnableCompression. The value read is therefore the parsed attribute, or true when the
 * attribute is absent.
 */
using System.Configuration;

namespace Galbenia.Web.Configuration
{
    /// <summary>
    /// &lt;resourceHandler enableCompression="true" /&gt;：资源处理器的设置。
    /// </summary>
    public sealed class ResourceHandlerSection : ConfigurationElement
    {
        private static readonly ConfigurationProperty _propEnableCompression = new ConfigurationProperty(
            "enableCompression", typeof(bool), true, ConfigurationPropertyOptions.None);

        private static ConfigurationPropertyCollection _properties = new ConfigurationPropertyCollection { _propEnableCompression };

        protected override ConfigurationPropertyCollection Properties
        {
            get { return _properties; }
        }

        /// <summary>
        /// 是否压缩输出的资源（默认 true）
        /// </summary>
        public bool EnableCompression
        {
            get { return (bool)this[_propEnableCompression]; }
        }
    }
}
