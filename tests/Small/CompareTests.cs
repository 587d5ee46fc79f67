/*
 * Checks the Compare<T> equality comparer built from a delegate, both as Distinct uses it and when
 * no delegate is given.
 */
using System.Linq;
using D9.Common;
using Xunit;

namespace D9.Tests.Small
{
    public class CompareTests
    {
        [Fact]
        public void DistinctKeepsOneOfEachItemThatTheComparerCallsEqual()
        {
            var names = new[] { "Ab", "AB", "ab", "cd" };
            var comparer = new Compare<string>((x, y) => x.ToLower() == y.ToLower());

            // The hash comes from ToString, so only items with the same text meet the comparer.
            Assert.Equal(new[] { "Ab", "AB", "ab", "cd" }, names.Distinct(comparer).ToArray());
            // The two "ab" share a hash, so the delegate is asked and the repeat is dropped.
            Assert.Equal(new[] { "ab", "cd" }, new[] { "ab", "ab", "cd" }.Distinct(comparer).ToArray());
        }

        [Fact]
        public void WithoutAComparerNothingIsEqual()
        {
            // With a null delegate, Equals is false even for identical strings.
            var compare = new Compare<string>(null);

            Assert.False(compare.Equals("a", "a"));
        }
    }
}
