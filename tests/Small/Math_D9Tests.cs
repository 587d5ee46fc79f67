/*
 * Checks Math_D9's rounding of a HashObject value and of decimals, its text parsing, and how it
 * treats null.
 */
using System;
using D9.Common;
using Galbenia.Web.Script;
using Xunit;

namespace D9.Tests.Small
{
    public class Math_D9Tests
    {
        [Fact]
        public void RoundingGoesAwayFromZeroAndRewritesTheHashValue()
        {
            var data = new HashObject();
            data["price"] = "2.345";

            // The text is parsed and the rounded decimal is written back under the same key;
            // rounding half to even would give 2.34 here and -2 below.
            Math_D9._round(data, "price", 2);

            Assert.Equal(2.35m, data["price"]);
            Assert.Equal(-3m, Math_D9.roundTo(-2.5m, 0));
        }

        [Fact]
        public void AnUnreadableAmountIsZeroAndAMissingOneRoundsToZero()
        {
            Assert.Equal(0m, Math_D9.ToDecimal("12,5x"));
            Assert.Null(Math_D9.Abs(null));
            // Abs keeps a null as null, while roundTo turns it into 0.
            Assert.Equal(0m, Math_D9.roundTo((decimal?)null, 2));
        }
    }
}
