/*
 * Checks that Clear empties a ChartItem's axis labels, tips and bar colours alike, so a refresh
 * that adds its points again gets only the new ones and not the earlier two.
 */
using Galbenia.Web.Script;
using Xunit;

namespace D9.Tests.GalbeniaWeb
{
    public class ChartItemTests
    {
        [Fact]
        public void Clear_LetsARefreshAddTheSamePointsWithTheirTipsAndBarColoursAgain()
        {
            var item = new ChartItem();
            item.AddCoordinate("一月", 5, "5 箱", "#ff0000");
            item.AddCoordinate("二月", 7, "7 箱", "#00ff00");

            item.Clear();
            item.AddCoordinate("一月", 6, "6 箱", "#0000ff");

            Assert.Equal(new[] { "一月" }, item.AxisXLabels);
            Assert.Equal(new[] { "6 箱" }, item.Tips);
            Assert.Equal(new[] { "#0000ff" }, item.BarColors);
        }
    }
}
