using System.Text;
using Galbenia.Common;
using Xunit;

namespace D9.Tests.GalbeniaCore
{
    public class StringUtilsTests
    {
        [Fact]
        public void SplitByByte_KeepsEveryPieceWithinTheLimitAndNeverCutsACharacter()
        {
            string sql = "select 名称 from 表 where 编号 = 1";
            string[] parts = StringUtils.SplitByByte(sql, 5);

            Assert.Equal(sql, string.Concat(parts));
            foreach (string part in parts)
            {
                Assert.InRange(StringUtils.GetByteLength(part), 1, 5);
            }
        }

        [Fact]
        public void GetHashCode_IsStableAcrossCalls()
        {
            // Page ids and column names are stored under this hash, so it must not depend on the
            // process (string.GetHashCode does).
            Assert.Equal("811c9dc5", StringUtils.GetHashCode(""));
            Assert.Equal(StringUtils.GetHashCode("Welrera.ErpLogin"), StringUtils.GetHashCode("Welrera.ErpLogin"));
            Assert.NotEqual(StringUtils.GetHashCode("column_a"), StringUtils.GetHashCode("column_b"));
        }
    }
}
