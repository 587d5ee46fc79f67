/*
 * Describes one named panel style read from configuration: a required name plus optional CSS class
 * strings for the panel, icon, caption parts and body, and a raw rounded-corner parameter string.
 * Each attribute is declared as a static ConfigurationProperty. The properties are gathered once
 * into a shared collection that the Properties override hands to System.Configuration. Every
 * public accessor reads and writes through this[property], so values set in code and values loaded
 * from a file go through the same converter and validator.
 */
namespace Galbenia.Web.Configuration
{
	using System.Configuration;
	using System.ComponentModel;
	using Galbenia.Collections;

	public sealed class PanelStyleInfo : ConfigurationElement
	{
		/// <summary>
		/// The name passes through this converter before the validator sees it.
		/// </summary>
		private static TypeConverter _whiteSpaceTrimStringConverter = new WhiteSpaceTrimStringConverter();
		/// <summary>
		/// Requires at least one character and sets no maximum.
		/// </summary>
		private static ConfigurationValidatorBase _nonEmptyStringValidator = new StringValidator(1);

		/// <summary>
		/// The name is both required and the element's key, so every entry must carry it and
		/// entries are told apart by it.
		/// </summary>
		private static readonly ConfigurationProperty _propName = 
			new ConfigurationProperty(
			"name",
			typeof(string),
			null,
			_whiteSpaceTrimStringConverter,
			_nonEmptyStringValidator,
			ConfigurationPropertyOptions.IsRequired | ConfigurationPropertyOptions.IsKey);

		/// <summary>
		/// This and the attributes below are optional strings with no converter or validator of
		/// their own.
		/// </summary>
		private static readonly ConfigurationProperty _propCssClass =
			new ConfigurationProperty(
			"cssClass",
			typeof(string),
			null);

		private static readonly ConfigurationProperty _propIconCssClass =
			new ConfigurationProperty(
			"iconCssClass",
			typeof(string),
			null);

		private static readonly ConfigurationProperty _propCaptionCssClass =
			new ConfigurationProperty(
			"captionCssClass",
			typeof(string),
			null);
        
        private static readonly ConfigurationProperty _propCaptionLeftCssClass =
            new ConfigurationProperty(
            "captionLeftCssClass",
            typeof(string),
            null);

        private static readonly ConfigurationProperty _propCaptionTextCssClass =
            new ConfigurationProperty(
            "captionTextCssClass",
            typeof(string),
            null);

        private static readonly ConfigurationProperty _propCaptionRightCssClass =
            new ConfigurationProperty(
            "captionRightCssClass",
            typeof(string),
            null);

		private static readonly ConfigurationProperty _propBodyCssClass =
			new ConfigurationProperty(
			"bodyCssClass",
			typeof(string),
			null);

		private static readonly ConfigurationProperty _propRoundedCornerParams =
			new ConfigurationProperty(
			"roundedCornerParams",
			typeof(string),
			null);

		/// <summary>
		/// Static initializers run in text order, so every field above already exists when
		/// BuildProperties runs.
		/// </summary>
		private static ConfigurationPropertyCollection _properties = BuildProperties();

		private static ConfigurationPropertyCollection BuildProperties()
		{
			// Nine properties, and only these attribute names are recognised on the element.
			return new ConfigurationPropertyCollection
				{ _propName,  _propCssClass, _propIconCssClass, _propCaptionCssClass,
				  _propCaptionLeftCssClass, _propCaptionTextCssClass, _propCaptionRightCssClass,
				  _propBodyCssClass, _propRoundedCornerParams };
		}

		/// <summary>
		/// This collection, built once per type and shared by all instances, defines the element's
		/// attributes for the framework.
		/// </summary>
		protected override ConfigurationPropertyCollection Properties
		{
			get { return _properties; }
		}

		[ConfigurationProperty("name", DefaultValue="")]
		[StringValidator(MinLength=1)]
		public string Name
		{
			// Going through the static ConfigurationProperty applies the trim converter and the
			// length-1 validator to this value.
			get { return (string)this[_propName]; }
			set { this[_propName] = value; }
		}

		[ConfigurationProperty("cssClass")]
		public string CssClass
		{
			get { return (string)this[_propCssClass]; }
			set { this[_propCssClass] = value; }
		}

		[ConfigurationProperty("iconCssClass")]
		public string IconCssClass
		{
			get { return (string)this[_propIconCssClass]; }
			set { this[_propIconCssClass] = value; }
		}

		[ConfigurationProperty("captionCssClass")]
		public string CaptionCssClass
		{
			get { return (string)this[_propCaptionCssClass]; }
			set { this[_propCaptionCssClass] = value; }
		}

        [ConfigurationProperty("captionLeftCssClass")]
        public string CaptionLeftCssClass
        {
            get { return (string)this[_propCaptionLeftCssClass]; }
            set { this[_propCaptionLeftCssClass] = value; }
        }

        [ConfigurationProperty("captionTextCssClass")]
        public string CaptionTextCssClass
        {
            get { return (string)this[_propCaptionTextCssClass]; }
            set { this[_propCaptionTextCssClass] = value; }
        }

        [ConfigurationProperty("captionRightCssClass")]
        public string CaptionRightCssClass
        {
            get { return (string)this[_propCaptionRightCssClass]; }
            set { this[_propCaptionRightCssClass] = value; }
        }

		[ConfigurationProperty("bodyCssClass")]
		public string BodyCssClass
		{
			get { return (string)this[_propBodyCssClass]; }
			set { this[_propBodyCssClass] = value; }
		}

		/// <summary>
		/// Kept as one raw string; this element does not parse or split it.
		/// </summary>
		[ConfigurationProperty("roundedCornerParams")]
		public string RoundedCornerParams
		{
			get { return (string)this[_propRoundedCornerParams]; }
			set { this[_propRoundedCornerParams] = value; }
		}
	}
}
