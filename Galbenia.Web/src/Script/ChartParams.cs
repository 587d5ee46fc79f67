using System;

using System.Drawing;

using ZedGraph;

namespace Galbenia.Web.Script
{
    /// <summary>
    /// 图表参数设置类，描述图表组件中的各种与图表显示有关的参数设置。
    /// </summary>
    [Serializable]
    public class ChartParams : ChartDataSourceParams
    {
        /// <summary>
        /// These internal fields are reachable only inside this assembly. Because the class is
        /// [Serializable], they are still written out with the object.
        /// </summary>
        internal Int32 Width;

        internal Int32 Height;

        internal Int32 SavedWidth;

        internal Int32 SavedHeight;

        internal Int32 DecimalScale = 0;

        /// <summary>
        /// 图表主标题
        /// </summary>
        public String Title = "标题";

        /// <summary>
        /// X轴的标题
        /// </summary>
        public String AxisXTitle = "X坐标";

        /// <summary>
        /// Y轴的标题
        /// </summary>
        public String AxisYTitle = "Y坐标";

        /// <summary>
        /// 图形上方的图例的字体名
        /// </summary>
        internal String LegendFontName = "新宋体";

        /// <summary>
        /// 饼状图上显示的内容的字体名
        /// </summary>
        internal String LabelDetailFontName = "新宋体";

        /// <summary>
        /// 图形上方的图例的字体大小
        /// </summary>
        internal Int32 LegendFontSize = 12;

        /// <summary>
        /// 饼状图上显示的内容的字体大小
        /// </summary>
        internal Int32 LabelDetailFontSize = 12;

        /// <summary>
        /// 图表类型
        /// </summary>
        internal ChartMode Mode = ChartMode.Bar;

        /// <summary>
        /// 设置图形是否显示为渐变色
        /// </summary>
        internal Boolean IsGradientColor = true;

        /// <summary>
        /// 图形的颜色
        /// </summary>
        internal System.Drawing.Color Color = Color.FromArgb(200, 200, 255);

        /// <summary>
        /// 图表区背景颜色
        /// </summary>
        internal System.Drawing.Color PanelColor = Color.LightGoldenrodYellow;

        /// <summary>
        /// 图表上方图注的颜色
        /// </summary>
        internal System.Drawing.Color LegendColor = Color.White;
        
        /// <summary>
        /// 饼状图显示相关值的类型
        /// </summary>
        internal PieLabelType pieLabelType = PieLabelType.Value;

        /// <summary>
        /// 图注显示的位置
        /// </summary>
        internal ChartLegendPos legendPos = ChartLegendPos.Top;
    }
}
