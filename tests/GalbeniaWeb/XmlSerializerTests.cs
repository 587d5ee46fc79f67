/*
 * Round-trips small types through Galbenia's XmlSerializer to pin down three cases: zero values,
 * required properties filled by child elements, and missing attributes that carry a DefaultValue.
 */
using System.ComponentModel;
using Galbenia.Serialization.Xml;
using Galbenia.Web.Validation.Validators;
using Xunit;

namespace D9.Tests.GalbeniaWeb
{
    // The types that the XML names: the root tag's namespace is the root type's.
    public class XmlForm
    {
        /// <summary>
        /// NotEmpty is met here by the Field child element, not by an attribute.
        /// </summary>
        [NotEmpty]
        public XmlField Field { get; set; }
    }

    public enum XmlFieldKind
    {
        Text,
        Number
    }

    public class XmlField
    {
        public string Name { get; set; }

        [DefaultValue(1)]
        public decimal Scale { get; set; }

        /// <summary>
        /// The enum's members are numbered from 0, so the default 1 is Number, which the last test
        /// expects.
        /// </summary>
        [DefaultValue(1)]
        public XmlFieldKind Kind { get; set; }
    }

    public class XmlPage
    {
        public XmlPage()
        {
            // If deserializing ran this constructor and a serialized zero were left out, PageSize
            // would come back as 15 instead of 0.
            PageSize = 15;
        }

        public int PageSize { get; set; }
    }

    public class XmlSerializerTests
    {
        [Fact]
        public void Serialize_KeepsAZeroThatTheConstructorWouldReplace()
        {
            var serializer = new XmlSerializer();

            XmlPage page = serializer.Deserialize<XmlPage>(serializer.Serialize(new XmlPage { PageSize = 0 }));

            Assert.Equal(0, page.PageSize);
        }

        [Fact]
        public void Deserialize_AcceptsARequiredPropertyThatAChildElementFills()
        {
            XmlForm form = new XmlSerializer().Deserialize<XmlForm>("<XmlForm><Field Name=\"Qty\" /></XmlForm>");

            Assert.Equal("Qty", form.Field.Name);
        }

        [Fact]
        public void Deserialize_GivesAMissingAttributeTheDefaultOfItsProperty()
        {
            XmlField field = new XmlSerializer().Deserialize<XmlField>("<XmlField Name=\"Qty\" />");

            Assert.Equal(1m, field.Scale);
            Assert.Equal(XmlFieldKind.Number, field.Kind);
        }
    }
}
