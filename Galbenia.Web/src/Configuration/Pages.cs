/*
 * Exposes the attributes of the pages configuration element as typed read-only properties. Each
 * property reads its value through one shared static ConfigurationProperty; an absent attribute
 * gives false for the flags and null for the strings. The Properties override supplies the fixed
 * collection, so the configuration system rejects attributes outside these seven.
 */
using System.Configuration;

namespace Galbenia.Web.Configuration
{
    /// <summary>
    /// &lt;pages assembly="..." enableDebugJs="false" webUnit="false" defaultSkinName="..."
    /// defaultV5SkinName="..." defaultEncodingName="gb2312" css="a.css,b.css" /&gt;
    /// </summary>
    public sealed class Pages : ConfigurationElement
    {
        private static readonly ConfigurationProperty _propAssembly = new ConfigurationProperty("assembly", typeof(string), null);
        private static readonly ConfigurationProperty _propEnableDebugJs = new ConfigurationProperty("enableDebugJs", typeof(bool), false);
        private static readonly ConfigurationProperty _propWebUnit = new ConfigurationProperty("webUnit", typeof(bool), false);
        private static readonly ConfigurationProperty _propDefaultSkinName = new ConfigurationProperty("defaultSkinName", typeof(string), null);
        private static readonly ConfigurationProperty _propDefaultV5SkinName = new ConfigurationProperty("defaultV5SkinName", typeof(string), null);
        /// <summary>
        /// Its default here is null, not an encoding name.
        /// </summary>
        private static readonly ConfigurationProperty _propDefaultEncodingName = new ConfigurationProperty("defaultEncodingName", typeof(string), null);
        private static readonly ConfigurationProperty _propCss = new ConfigurationProperty("css", typeof(string), null);

        /// <summary>
        /// Static, so every Pages instance shares one property collection.
        /// </summary>
        private static ConfigurationPropertyCollection _properties = new ConfigurationPropertyCollection {
            _propAssembly, _propEnableDebugJs, _propWebUnit, _propDefaultSkinName, _propDefaultV5SkinName, _propDefaultEncodingName, _propCss
        };

        protected override ConfigurationPropertyCollection Properties
        {
            get { return _properties; }
        }

        /// <summary>页面所在的程序集</summary>
        public string Assembly
        {
            get { return (string)this[_propAssembly]; }
        }

        /// <summary>是否使用未压缩的调试脚本</summary>
        public bool EnableDebugJs
        {
            get { return (bool)this[_propEnableDebugJs]; }
        }

        /// <summary>页面程序集是否为 Web 单元程序集</summary>
        public bool WebUnit
        {
            get { return (bool)this[_propWebUnit]; }
        }

        public string DefaultSkinName
        {
            get { return (string)this[_propDefaultSkinName]; }
        }

        public string DefaultV5SkinName
        {
            get { return (string)this[_propDefaultV5SkinName]; }
        }

        public string DefaultEncodingName
        {
            get { return (string)this[_propDefaultEncodingName]; }
        }

        /// <summary>附加的样式表，以逗号分隔</summary>
        public string Css
        {
            // This returns the raw comma-separated text; it is not split here.
            get { return (string)this[_propCss]; }
        }
    }
}
