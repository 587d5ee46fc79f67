using System.ComponentModel;
using System.Configuration;
using System.Drawing.Design;

namespace Galbenia.Web.Configuration
{
    public sealed class AssemblyInfo : ConfigurationElement
    {
        private static TypeConverter _whiteSpaceTrimStringConverter = new WhiteSpaceTrimStringConverter();
        private static ConfigurationValidatorBase _nonEmptyStringValidator = new StringValidator(1);
        private static readonly ConfigurationProperty _propAssembly =
            new ConfigurationProperty(
                "assembly", typeof(string), null, _whiteSpaceTrimStringConverter, _nonEmptyStringValidator,
                ConfigurationPropertyOptions.IsRequired | ConfigurationPropertyOptions.IsKey);
        private static readonly ConfigurationProperty _propResourcePath =
            new ConfigurationProperty(
                "resourcePath", typeof(string), null, _whiteSpaceTrimStringConverter,
                _nonEmptyStringValidator,
                ConfigurationPropertyOptions.None);

        private static ConfigurationPropertyCollection BuildProperties()
        {
            var propertyCollection = new ConfigurationPropertyCollection();
            propertyCollection.Add(_propAssembly);
            propertyCollection.Add(_propResourcePath);
            return propertyCollection;
        }

        protected override ConfigurationPropertyCollection Properties
        {
            get
            {
                return _properties;
            }
        }

        [ConfigurationProperty("assembly", IsRequired = true, DefaultValue="")]
        [StringValidator(MinLength=1)]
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

        [StringValidator(MinLength=1)]
        [ConfigurationProperty("resourcePath", DefaultValue = "")]
        public string ResourcePath
        {
            get
            {
                return (string)this[_propResourcePath];
            }
            set
            {
                this[_propResourcePath] = value;
            }
        }

        private static ConfigurationPropertyCollection _properties = BuildProperties();
    }
}
