/*
 * Checks that ConvfactorData adds two display columns to a goods table: the ladder of up to three
 * units, and a signed base quantity split over those units.
 */
using System.Data;
using Xunit;

namespace D9.Tests.Report
{
    public class UnitConversionTests
    {
        [Fact]
        public void ConvfactorData_SplitsTheQuantityLargestUnitFirst()
        {
            DataTable table = new DataTable();
            foreach (string name in new[] { "Unit1", "Unit2", "Unit3" })
                table.Columns.Add(name, typeof(string));
            foreach (string name in new[] { "Convfactor1", "Convfactor2", "Convfactor3", "BSQty" })
                table.Columns.Add(name, typeof(decimal));
            // Units listed smallest first: the report shows them sorted by factor.
            table.Rows.Add("个", "盒", "箱", 1m, 6m, 24m, -59m);

            DataRow row = D9.Utils.ConvfactorData(table).Rows[0];

            // 24 / 6 gives the 4 boxes in the middle step, and 24 / 1 gives the 24 at the end.
            Assert.Equal("1箱=4盒=24个", row["ConvfactorShow"]);
            // 59 = 2×24 + 11 and 11 = 1×6 + 5, and the minus sign is written only once, before the
            // largest unit.
            Assert.Equal("-2箱1盒5个", row["AuQty"]);
        }
    }
}
