/*
 * Renders a chart as an HTML img whose picture is produced from parameters left in the session.
 * Nearly all of its properties read and write one ChartParams object. At render time the control
 * copies its size and decimal scale into that object, stores it in the session under its ClientID,
 * and points the image source at Chart/Image.gspx with the same id. On the script side it
 * registers as type Chart and passes its mode and value visibility.
 */
using System;
using System.Web;
using System.Web.UI;
using Galbenia.Common;
using System.Web.UI.WebControls;
using ZedGraph;

namespace Galbenia.Web.Script.UI {
    /// <summary>
    /// 图表控件
    /// </summary>
    public class Chart : WebControlEx {
        #region 属性
        /// <summary>
        /// 渐变色
        /// </summary>
        public bool IsGradientColor {
            // Like most properties below, this is only a pass-through to chartParams, so the value
            // lives there rather than in the control.
            get { return chartParams.IsGradientColor; }
            set { chartParams.IsGradientColor = value;}
        }
        /// <summary>
        /// 自定义它的样式
        /// 图例的属性
        /// </summary>
        public ChartLegendPos LegendPos {
            get { return chartParams.legendPos; }
            set { chartParams.legendPos = value;}
        }

        /// <summary>
        /// 饼标的显示类型
        /// </summary>
        public PieLabelType PieLabelType {
            get { return chartParams.pieLabelType; }
            set { chartParams.pieLabelType = value; }
        }
        /// <summary>
        /// 图表标注详细信息的字体
        /// </summary>
        public string LabelDetailFontName {
           get { return chartParams.LabelDetailFontName; }
           set { chartParams.LabelDetailFontName = value; }
        }
        /// <summary>
        /// 图表图例的字体
        /// </summary>
        public string LegendFontName {
           get { return chartParams.LegendFontName; }
           set { chartParams.LegendFontName = value; }
        }
        /// <summary>
        /// 图表标注详细信息的字体大小
        /// </summary>
        public int LabelDetailFontSize {
            get { return chartParams.LabelDetailFontSize; }
            set { chartParams.LabelDetailFontSize = value; }
        }
        /// <summary>
        /// 图表图例的字体大小
        /// </summary>
        public int LegendFontSize {
            get { return chartParams.LegendFontSize; }
            set { chartParams.LegendFontSize = value; }
        }
        /// <summary>
        /// 图表类别
        /// </summary>
        public ChartMode Mode {
            get { return chartParams.Mode; }
            set { chartParams.Mode = value; }
        }
        /// <summary>
        /// 控件的宽度
        /// </summary>
        public int Width {
            // Width and Height are kept on the control's Style, not in ChartParams, until
            // BeginRender copies them over.
            get { return this.Style.Width; }
            set { this.Style.Width = value; }
        }
        /// <summary>
        /// 控件的高度
        /// </summary>
        public int Height {
            get { return this.Style.Height; }
            set { this.Style.Height = value; }
        }
        /// <summary>
        /// 图表数据源
        /// </summary>
        public ChartDataSourceBase DataSource {
            get { return chartParams.DataSource; }
            set { chartParams.DataSource = value; }
        }
        /// <summary>
        /// 图表Title
        /// </summary>
        public String Title {
            get { return chartParams.Title; }
            set { chartParams.Title = value; }
        }
        /// <summary>
        /// X轴Title
        /// </summary>
        public String AxisXTitle {
            get { return chartParams.AxisXTitle; }
            set { chartParams.AxisXTitle = value; }
        }
        /// <summary>
        /// Y轴Title
        /// </summary>
        public String AxisYTitle {
            get { return chartParams.AxisYTitle; }
            set { chartParams.AxisYTitle = value; }
        }
        /// <summary>
        /// 柱形 、线条图形和饼图的颜色
        /// </summary>
        public String Color {
            get { return chartParams.Color.ToString(); }
            // The setter parses the text with ChartCommon.ToColor. The getter returns ToString()
            // of the stored color, which need not match the text that was set.
            set { chartParams.Color = ChartCommon.ToColor(value); }
        }
        /// <summary>
        /// 图例的颜色
        /// </summary>
        public String LegendColor {
            get { return chartParams.LegendColor.ToString(); }
            set { chartParams.LegendColor = ChartCommon.ToColor(value); }
        }
        /// <summary>
        /// 图表数值精度小数位数
        /// </summary>
        public Int32 DecimalScale {
            get { return this.decimalScale; }
            set { this.decimalScale = value; }
        }

        /// <summary>
        /// 面板的颜色
        /// </summary>
        public String PanelColor {
            get { return chartParams.PanelColor.ToString(); }
            set { chartParams.PanelColor = ChartCommon.ToColor(value); }
        }
        /// <summary>
        /// 是否显示值
        /// </summary>
        public bool IsValueVisible {
            get {
                // 当设置显示值时，如果是 PieLabelType.None ，则将其设置为 Value,其他不处理
                return (chartParams.pieLabelType != PieLabelType.None);
            }
            // Setting false forces None. Setting true changes only None, to Value; any other label
            // type already chosen is kept.
            set {
                if (value) {
                    if (chartParams.pieLabelType == PieLabelType.None) {
                        chartParams.pieLabelType = PieLabelType.Value;
                    }
                } else {
                    chartParams.pieLabelType = PieLabelType.None;
                }
            }
        }
        #endregion
        #region 变量
        /// <summary>
        /// Created with the control, so the pass-through properties above never see a null
        /// parameter object.
        /// </summary>
        ChartParams chartParams = new ChartParams();
        // 图表数值精度小数位数，默认4位
        private Int32 decimalScale = 4;
        #endregion

        private String ImageSrc() {
            // The ID query value is ClientID, the same key BeginRender uses in the session, which
            // ties the image request to these parameters.
            return PageTag.SysUIRootPath + "Chart/Image.gspx?ID=" + ClientID;
        }

        protected override string GetScriptTypeName() { return "Chart"; }
        protected override void InitScript() {
            base.InitScript();
            // isValueVisible is sent as the getter computes it: true whenever the pie label type
            // is not None.
            AddScriptProperty("mode", Mode);
            AddScriptProperty("isValueVisible", IsValueVisible);
        }

        protected override void BeginRender(HtmlTextWriter writer) {
            // 将页面控件的参数保存
            this.chartParams.Width = this.Width;
            this.chartParams.Height = this.Height;
            // The saved size starts out equal to the size just copied in.
            this.chartParams.SavedWidth = this.chartParams.Width;
            this.chartParams.SavedHeight = this.chartParams.Height;
            this.chartParams.DecimalScale = this.decimalScale;
            // Each render replaces this ClientID's entry in the current user's session.
            this.context.Session[ClientID] = this.chartParams;

            base.BeginRender(writer);
            writer.WriteBeginImg();
            writer.WriteSrcAttribute(ImageSrc());            
        }

        /// <summary>
        /// Closes the img opened in BeginRender, after the base end output.
        /// </summary>
        protected override void EndRender(HtmlTextWriter writer) {
            base.EndRender(writer);
            writer.WriteEndInlineTag();
        }
    }
}
