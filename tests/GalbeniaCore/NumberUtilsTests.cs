/*
 * Checks the rounding and the upper-case Chinese forms NumberUtils writes for money and plain
 * numbers.
 */
using Galbenia.Common;
using Xunit;

namespace D9.Tests.GalbeniaCore
{
    public class NumberUtilsTests
    {
        [Fact]
        public void Round_RoundsHalfAwayFromZero()
        {
            // Half away from zero: 2.345 gives 2.35 and -2.345 gives -2.35, and 2.5 rounds to 3
            // where banker's rounding would give 2.
            Assert.Equal(2.35m, NumberUtils.Round(2.345m, 2));
            Assert.Equal(-2.35m, NumberUtils.Round(-2.345m, 2));
            Assert.Equal(3m, NumberUtils.Round(2.5m, 0));
        }

        [Fact]
        public void GetUpperCase_Money_ReadsZerosOnceAndEndsWithZhengWithoutCents()
        {
            Assert.Equal("壹拾万零叁佰元零伍分", NumberUtils.GetUpperCase(100300.05m, 2, NumberUpperCaseKind.Money));
            // With no cents the money form ends in 整; a negative amount is prefixed with 负.
            Assert.Equal("壹仟万零壹元整", NumberUtils.GetUpperCase(10000001, 2, NumberUpperCaseKind.Money));
            Assert.Equal("负伍角", NumberUtils.GetUpperCase(-0.5m, 2, NumberUpperCaseKind.Money));
        }

        [Fact]
        public void GetUpperCase_Number_RoundsToTheDigitsAndDropsTrailingZeros()
        {
            Assert.Equal("壹拾贰点叁伍", NumberUtils.GetUpperCase(12.3456m, 2, NumberUpperCaseKind.Number));
            // 0.004 rounds to 0.00 at two digits, and trailing zeros drop, leaving 零.
            Assert.Equal("零", NumberUtils.GetUpperCase(0.004m, 2, NumberUpperCaseKind.Number));
        }
    }
}
