/*
 * Checks four StringHelper members: the connection-string catalog rewrite, a limit number joined
 * from four parts, copying a HashObject onto an object's properties, and typed conversion with a
 * fallback.
 */
using System;
using D9.Common;
using Galbenia.Web.Script;
using Xunit;

namespace D9.Tests.Small
{
    public class StringHelperTests
    {
        /// <summary>
        /// Holds one int, one bool and two string properties, so ConvertProperties must convert
        /// text, a DateTime, a number and DBNull.
        /// </summary>
        public class Bill
        {
            public int Number { get; set; }
            public string Date { get; set; }
            public bool Posted { get; set; }
            public string Memo { get; set; }
        }

        [Fact]
        public void RepalceConnDBSwapsOnlyTheCatalog()
        {
            Assert.Equal("Data Source=.;Initial Catalog=D9_2;User ID=sa",
                StringHelper.RepalceConnDB("Data Source=.;Initial Catalog=D9Master;User ID=sa", "D9_2"));
            // The catalog is swapped even when it is the last part of the string.
            Assert.Equal("Data Source=.;Initial Catalog=D9_2",
                StringHelper.RepalceConnDB("Data Source=.;Initial Catalog=D9Master", "D9_2"));
            // Only the Initial Catalog keyword is rewritten; a Database keyword is left as it was.
            Assert.Equal("Data Source=.;Database=D9Master",
                StringHelper.RepalceConnDB("Data Source=.;Database=D9Master", "D9_2"));
        }

        [Fact]
        public void GetLimitJoinsNodeBlockRowAndColumnOrGivesZero()
        {
            // tab * 100 + row is one part: node 3, tab 2, row 5, column 1 give "3" "205" "1".
            Assert.Equal(32051, StringHelper.GetLimit(3, 2, 5, 1));
            // Joined, the parts would be 99999992051, more than an int holds, and the expected
            // result is 0.
            Assert.Equal(0, StringHelper.GetLimit(9999999, 2, 5, 1));
        }

        [Fact]
        public void ConvertPropertiesMatchesNamesInLowerCaseAndConvertsValues()
        {
            var data = new HashObject();
            data["number"] = "12";
            // The DateTime goes into a string property as year-month-day, with its time dropped.
            data["Date"] = new DateTime(2021, 6, 30, 15, 4, 0);
            data["posted"] = 1;
            // DBNull leaves the property as it was.
            data["memo"] = DBNull.Value;
            var bill = new Bill { Memo = "kept" };

            StringHelper.ConvertProperties(data, bill);

            Assert.Equal(12, bill.Number);
            Assert.Equal("2021-06-30", bill.Date);
            Assert.True(bill.Posted);
            Assert.Equal("kept", bill.Memo);
        }

        [Fact]
        public void ChangeTypeReadsOneAsTrueAndFallsBackOnUnreadableText()
        {
            Assert.True(StringHelper.ChangeType<bool>("1", false));
            // The 7 is the fallback, and it also makes T int by inference.
            Assert.Equal(7, StringHelper.ChangeType("7.5", 7));
        }
    }
}
