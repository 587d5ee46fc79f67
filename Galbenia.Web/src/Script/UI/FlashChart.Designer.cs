using System;
using System.Web;
using System.Web.UI;
using Galbenia.Configuration;
using Galbenia.Web.Html;

namespace Galbenia.Web.Script.UI {

    [Serializable]
    internal class FlashChartParams : ChartDataSourceParams {
        public ChartMode Mode = ChartMode.Bar;
        public string Title = "";
        public int DecimalScale = 4;
        public bool ShowPieLabel = true;
        public int RotateX = 0;
        public BarStyle BarStyle = BarStyle.Glass;
        public string BarColor = null;
        public int CurveWidth = 1;
        public int PieRadius = 0;
        public string DataFile;
        public string PieTip;
        public string TemplateFile;
    }
    
    /// <summary>
    /// Flash 类型图表
    /// </summary>
    [ChildType(new Type[]{}, TypeName = "Control")]
    public class FlashChart : WebControlEx {
        private FlashChartParams chartParams = new FlashChartParams();

        protected override string GetScriptTypeName() {
            return "FlashChart";
        }

        protected override void InitScript() {
            base.InitScript();
            AddScriptProperty("mode", Mode);
            AddScriptProperty("title", Title);
            AddScriptProperty("showPieLabel", ShowPieLabel);
            AddScriptProperty("barStyle", BarStyle);
        }

        protected override void BeginRender(HtmlTextWriter writer) {
            base.BeginRender(writer);
            writer.WriteBeginDiv();
        }

        protected override void EndRender(HtmlTextWriter writer) {
            if (Width == 0) {
                Width = 400;
            }
            if (Height == 0) {
                Height = 300;
            }

            base.EndRender(writer);

            if (DataSource == null && String.IsNullOrEmpty(DataFile)) {
                throw new MissingAttributeException("DataSource");
            }

            string id = ClientID;
            Context.Session[id] = chartParams;
            string flashUrl = context.PageInfo.GetGalbeniaWebResourceUrl("UI/Flash/open-flash-chart.swf");
            string dataFile = PageTag.SysUIRootPath + "Chart/Data.gspx?ID=" + id;
            string loading = @"正在加载 ...";
            string flashVars = @"data-file=" + HttpUtility.UrlEncode(dataFile) + @"&loading=" + HttpUtility.UrlEncode(loading);
            Flash flash = new Flash("100%", "100%", flashUrl, flashVars);
            bool codeBase = !String.Equals(
                AppSettings.GetString("FlashChart.DisableCodeBase"),
                "true", StringComparison.OrdinalIgnoreCase
            );
            flash.WriteCodeBase = codeBase;
            flash.ID = ClientID + "_flash";
            flash.Render(writer);

            writer.WriteEndTag();
        }

        public int Width {
            get { return Style.Width; }
            set { Style.Width = value; }
        }

        public int Height {
            get { return Style.Height; }
            set { Style.Height = value; }
        }

        /// <summary>
        /// 图表类型（默认为 ChartMode.Bar）
        /// </summary>
        public ChartMode Mode {
            get { return chartParams.Mode; }
            set { chartParams.Mode = value; }
        }

        /// <summary>
        /// 图表数据源
        /// </summary>
        public ChartDataSourceBase DataSource {
            get { return chartParams.DataSource; }
            set { chartParams.DataSource = value; }
        }
        
        /// <summary>
        /// 生成的图表所展示的文本
        /// </summary>
        public string Title {
            get { return chartParams.Title; }
            set { chartParams.Title = value; }
        }
        
        /// <summary>Y轴总刻度数（默认为 4 格）</summary>
        public int DecimalScale {
            get { return chartParams.DecimalScale; }
            set { chartParams.DecimalScale = value; }
        }
        
        /// <summary>Y轴标记绕 X 轴的旋转弧度</summary>
        public int RotateX {
            get { return chartParams.RotateX; }
            set { chartParams.RotateX = value; }
        }
        
        /// <summary>饼图是否显示数据</summary>
        public bool ShowPieLabel {
            get { return chartParams.ShowPieLabel; }
            set { chartParams.ShowPieLabel = value; }
        }
        
        /// <summary>饼图半径</summary>
        public int PieRadius {
            get { return chartParams.PieRadius; }
            set { chartParams.PieRadius = value; }
        }
        
        /// <summary>饼图显示数据时带上百分比（如：“邮件数=100，30.77%”）</summary>
        public string PieTip {
            get { return chartParams.PieTip; }
            set { chartParams.PieTip = value; }
        }
        
        /// <summary>柱状图的风格</summary>
        public BarStyle BarStyle {
            get { return chartParams.BarStyle; }
            set { chartParams.BarStyle = value; }
        }
        
        /// <summary>柱状图颜色</summary>
        public string BarColor {
            get { return chartParams.BarColor; }
            set { chartParams.BarColor = value; }
        }
        
        /// <summary>曲线图的线条宽度</summary>
        public int CurveWidth {
            get { return chartParams.CurveWidth; }
            set { chartParams.CurveWidth = value; }
        }
        
        /// <summary>
        /// 数据文件
        /// </summary>
        public string DataFile {
            get { return chartParams.DataFile; }
            set { chartParams.DataFile = value; }
        }
        
        /// <summary>
        /// 模板
        /// </summary>
        public string TemplateFile {
            get { return chartParams.TemplateFile; }
            set { chartParams.TemplateFile = value; }
        }
    }
}
