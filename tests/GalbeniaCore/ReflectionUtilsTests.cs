/*
 * Checks that SetPropValue turns a text value into the target property's type.
 */
using System;
using Galbenia.Common;
using Xunit;

namespace D9.Tests.GalbeniaCore
{
    public class ReflectionUtilsTests
    {
        public enum Align { Left, Center }

        public class Target
        {
            public int PageSize { get; set; }
            public Align Align { get; set; }
            public int? Limit { get; set; }
        }

        [Fact]
        public void SetPropValue_ConvertsTheTextOfAScriptAttributeToThePropertyType()
        {
            Target t = new Target();
            // The lower-case name still sets PageSize and "center" parses to Align.Center, so name
            // and enum matches ignore case. Null clears the nullable Limit, and an unknown name
            // throws InvalidOperationException.
            ReflectionUtils.SetPropValue(t, "pagesize", "20");
            ReflectionUtils.SetPropValue(t, "Align", "center");
            ReflectionUtils.SetPropValue(t, "Limit", null);

            Assert.Equal(20, t.PageSize);
            Assert.Equal(Align.Center, t.Align);
            Assert.Null(t.Limit);
            Assert.Throws<InvalidOperationException>(() => ReflectionUtils.SetPropValue(t, "NoSuchProp", "1"));
        }
    }
}
