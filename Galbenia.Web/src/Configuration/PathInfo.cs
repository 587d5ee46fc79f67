/*
 * Describes one configuration element with an optional "name" attribute and a required "assembly"
 * attribute that acts as the element's key. The properties are built in code rather than
 * discovered. Both ConfigurationProperty objects share a whitespace-trimming converter and a
 * validator that demands at least one character. The Properties override hands the base class that
 * fixed collection. Name and Assembly read and write through the base indexer, keyed by those same
 * property objects.
 */
namespace Galbenia.Web.Configuration
{
    public sealed class PathInfo : System.Configuration.ConfigurationElement
    {
        private static System.ComponentModel.TypeConverter _whiteSpaceTrimStringConverter = new System.Configuration.WhiteSpaceTrimStringConverter();
        private static System.Configuration.ConfigurationValidatorBase _nonEmptyStringValidator = new System.Configuration.StringValidator(1);
        private static readonly System.Configuration.ConfigurationProperty _propName = new System.Configuration.ConfigurationProperty("name", typeof(string), null, _whiteSpaceTrimStringConverter, _nonEmptyStringValidator, System.Configuration.ConfigurationPropertyOptions.None);
        /// <summary>
        /// IsKey marks assembly as the value that identifies this element, and IsRequired makes a
        /// missing assembly attribute a configuration error.
        /// </summary>
        private static readonly System.Configuration.ConfigurationProperty _propAssembly = new System.Configuration.ConfigurationProperty("assembly", typeof(string), null, _whiteSpaceTrimStringConverter, _nonEmptyStringValidator, System.Configuration.ConfigurationPropertyOptions.IsRequired | System.Configuration.ConfigurationPropertyOptions.IsKey);

        /// <summary>
        /// Static initializers run in text order, so this must stay below _propName and
        /// _propAssembly; moved above them, BuildProperties would add null entries.
        /// </summary>
        private static System.Configuration.ConfigurationPropertyCollection _properties = BuildProperties();

        private static System.Configuration.ConfigurationPropertyCollection BuildProperties()
        {
            System.Configuration.ConfigurationPropertyCollection temp = new System.Configuration.ConfigurationPropertyCollection();
            temp.Add(_propName);
            temp.Add(_propAssembly);
            return temp;
        }

        protected override System.Configuration.ConfigurationPropertyCollection Properties
        {
            get { return _properties; }
        }

        /// <summary>
        /// 路径完整名
        /// </summary>
        [System.Configuration.ConfigurationProperty("name", DefaultValue = "")]
        [System.Configuration.StringValidator(MinLength = 1)]
        public string Name
        {
            get
            {
                return (string)this[_propName];
            }

            set
            {
                this[_propName] = value;
            }
        }

        /// <summary>
        /// 程序集名
        /// </summary>
        [System.Configuration.ConfigurationProperty("assembly", IsRequired = true, DefaultValue = "")]
        [System.Configuration.StringValidator(MinLength = 1)]
        public string Assembly
        {
            get
            {
                return (string)this[_propAssembly];
            }

            set
            {
                this[_propAssembly] = value;
            }
        }
    }
}
