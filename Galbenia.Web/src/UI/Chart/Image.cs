/*
 * Serves a chart as PNG bytes drawn with ZedGraph. Initialize finds the chart's ChartParams in the
 * session by the ID or SID query value, then applies query overrides for mode, value labels and
 * zoom. It lets the data source initialise itself from the request and hands off to CreateGraph.
 * CreateGraph draws onto a bitmap through DoDrawPanel, which sets the title, legend and
 * background, and RenderPanelFromDataSource, which builds panes and fills them through
 * AdddItemToPanel. The chartParams, chartMode and isValueVisible fields must be set by Initialize
 * before any drawing method runs.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Drawing;
using System.Data.OleDb;
using ZedGraph;
using System.Reflection;
using Galbenia.Web.Script;
using System.IO;

namespace Galbenia.Web.UI.Chart {
    [Resolve]
    public class Image : BinaryContent {
        /// <summary>
        /// Supplies random colours once a pie has more slices than the seven preset colours.
        /// </summary>
        Random rand =new Random();

        /// <summary>
        /// Shared by every pie pane, so slice k has the same colour in each pane, and colours added
        /// for one pane are reused by the next.
        /// </summary>
        List<Color> PieColors = new List<Color>();
        ChartParams chartParams;
        ChartMode chartMode;
        bool isValueVisible;

        protected void DoDrawPanel(Graphics g, MasterPane masterPanel) {
            masterPanel.Title.Text =  chartParams.Title;
            masterPanel.Title.IsVisible = true;

            masterPanel.Margin.All = 10;
            // The legend is hidden for a non-pie chart with a single untitled item, and it is
            // always hidden when the position is None. For example, a bar chart with one item
            // whose title is empty has no legend.
            masterPanel.Legend.IsVisible = (chartMode == ChartMode.Pie || chartParams.DataSource.ChartItems.Count != 1 || !string.IsNullOrEmpty(chartParams.DataSource.ChartItems[0].Title)) && (chartParams.legendPos != ChartLegendPos.None);
            if (masterPanel.Legend.IsVisible) {
                LegendPos position = (LegendPos)chartParams.legendPos;
                masterPanel.Legend.Location.Width = 30;
                masterPanel.Legend.Fill = new Fill(chartParams.LegendColor);
                // Right, Top and the four inside corners stack legend entries vertically; every
                // other position stacks them horizontally.
                switch (position) {
                    case LegendPos.Right:
                    case LegendPos.Top:
                    case LegendPos.InsideTopLeft:
                    case LegendPos.InsideTopRight:
                    case LegendPos.InsideBotLeft:
                    case LegendPos.InsideBotRight:
                        masterPanel.Legend.IsHStack = false;
                        break;
                    default:
                        masterPanel.Legend.IsHStack = true;
                        break;
                }
                masterPanel.Legend.Position = position;
                masterPanel.Legend.FontSpec.Size = chartParams.LegendFontSize;
                masterPanel.Legend.FontSpec.Family = chartParams.LegendFontName;
            }
            masterPanel.InnerPaneGap = 10;
            masterPanel.IsUniformLegendEntries = true;
            RenderPanelFromDataSource(masterPanel, chartParams.DataSource);
            //填充背景颜色，可以为渐变的颜色
            masterPanel.Fill = chartParams.IsGradientColor ? new Fill(Color.White, chartParams.Color, 45f) : new Fill(chartParams.Color);
            
            // Layout and axis scaling run only after all panes have been added, so both take every
            // pane into account.
            masterPanel.SetLayout(g, PaneLayout.SingleColumn);
            masterPanel.AxisChange(g);
        }

        static void InternalError(string s) {
            throw new Exception(s);
        }

        /// <summary>
        /// Each pane hides its own legend because the master pane shows one combined legend. The
        /// gradient runs from white to the configured colour at 45 degrees.
        /// </summary>
        GraphPane CreatePanel(MasterPane masterPanel) {
            GraphPane g = new GraphPane();
            g.Fill = chartParams.IsGradientColor ? new Fill(Color.White, chartParams.Color, 45f) : new Fill(chartParams.Color);
            g.Chart.Fill = chartParams.IsGradientColor ? new Fill(Color.White, chartParams.PanelColor, 45f) : new Fill(chartParams.PanelColor);
            g.Legend.IsVisible = false;
            masterPanel.Add(g);
            return g;
        }

        /// <summary>
        /// A pie chart gets one pane per item, titled with that item's title. Bar and curve charts
        /// put all items into one shared pane. A null data source or an empty item list throws.
        /// </summary>
        void RenderPanelFromDataSource(MasterPane masterPanel, ChartDataSourceBase dataSource) {
            if (dataSource == null) {
                InternalError("Chart的datasource不能为空！");
            }
            IList<ChartItem> items = dataSource.ChartItems;
            if (items.Count == 0) {
                InternalError("必须至少有一个项目！");
            }
            GraphPane g = CreatePanel(masterPanel);
            for (int i = 0; i < items.Count; i++) {
                if (ChartMode.Pie == chartMode) {
                    if (i > 0) {
                        g = CreatePanel(masterPanel);
                    }
                    g.Title.Text = items[i].Title;
                    g.Title.IsVisible = true;
                    AdddItemToPanel(g, items[i]);
                }
                else {
                    AdddItemToPanel(g, items[i]);
                }
            }

            //由于饼图情况比较特殊，必须在这里指定X、Y轴的几个参数
            if (chartMode == ChartMode.Bar || chartMode == ChartMode.Curve) {
                if (isValueVisible && chartMode == ChartMode.Bar) {
                    // When bar values are shown, the Y2 maximum is raised by one major step before
                    // the labels are created.
                    g.Y2Axis.Scale.Max += g.Y2Axis.Scale.MajorStep;
                    g.IsFontsScaled = false;

                    string format = "0.";

                    // Builds the label format from DecimalScale; for example, 2 gives "0.##".
                    for (int i = 0; i < chartParams.DecimalScale; i++) {
                        format += "#";
                    }

                    BarItem.CreateBarLabels(g, false, format);
                }
                g.XAxis.Title.Text =  chartParams.AxisXTitle;
                g.YAxis.Title.Text =  chartParams.AxisYTitle;
                g.YAxis.Title.IsOmitMag = true;
                g.YAxis.Scale.MagAuto = false;
                // Text labels for the X axis come from the first item's AxisXLabels only.
                if (dataSource.IsBetweenLabels && items.Count > 0) {
                    g.XAxis.MajorTic.IsBetweenLabels = true;
                    g.XAxis.Scale.TextLabels = items[0].AxisXLabels.ToArray();
                    g.XAxis.Type = AxisType.Text;
                }
            }
        }

        /// <summary>
        /// For bar and curve charts each data key becomes an x value. For pie charts keys are
        /// ignored and slice n takes the label AxisXLabels[n], so the label list needs at least as
        /// many entries as Data. Any mode other than pie, bar or curve throws.
        /// </summary>
        void AdddItemToPanel(GraphPane graphPanel, ChartItem chartItem) {
            PointPairList list = new PointPairList();

            if (chartItem.Data == null) {
                InternalError("数据项不能为空！");
            }
            IDictionary<double, double> data = chartItem.Data;
            int count = 0;

            foreach (var item in data) {

                if (chartMode == ChartMode.Pie) {
                    while (PieColors.Count <= count) {
                        PieColors.Add(Color.FromArgb(rand.Next() % 256, rand.Next() % 256, rand.Next() % 256));
                    }
                    PieItem pie = graphPanel.AddPieSlice(item.Value, PieColors[count], Color.White, 45f, 0, chartItem.AxisXLabels[count++]);
                    pie.ValueDecimalDigits =  chartParams.DecimalScale ;
                    pie.PercentDecimalDigits = chartParams.DecimalScale;
                    pie.LabelType = isValueVisible ? chartParams.pieLabelType : PieLabelType.Name;
                    pie.LabelDetail.FontSpec.Size =  chartParams.LabelDetailFontSize;
                    pie.LabelDetail.FontSpec.Family = chartParams.LegendFontName;
                } else {
                    list.Add(item.Key, item.Value);
                }
            }

            if (chartMode == ChartMode.Bar) {
                BarItem myBar = graphPanel.AddBar(chartItem.Title, list, chartItem.Color);

                //设置背景颜色为渐变。
                myBar.Bar.Fill = new Fill(chartItem.Color, System.Drawing.Color.White, chartItem.Color);
            } else if (chartMode == ChartMode.Curve) {
                LineItem myCurve = graphPanel.AddCurve(chartItem.Title, list, chartItem.Color, SymbolType.Circle);

                // Symbols cycle through the first twelve SymbolType values by curve count; for
                // example, the third curve added gets (SymbolType)3.
                myCurve.Symbol.Type = (SymbolType)(graphPanel.CurveList.Count % 12);
            }
            else if (chartMode == ChartMode.Pie) {
                //之前已经处理
            }
            else {
                InternalError("Not supported mode!");
            }
        }

        /// <summary>
        /// Draws at chartParams.Width by chartParams.Height. The transparency tile is painted under
        /// the chart only when the fill chosen in DoDrawPanel is not fully opaque. The encoded
        /// image is buffered in memory and then copied to the output stream.
        /// </summary>
        protected MasterPane CreateGraph(Stream outputStream, ImageFormat imageFormat, bool showTransparency) {
            RectangleF r = new RectangleF(0, 0, chartParams.Width, chartParams.Height);
            MasterPane g = new MasterPane(string.Empty, r);
            g.Margin.All = 0f; //整个panel区域的边界。
            g.Fill.IsVisible = false;
            g.Border.IsVisible = false;

            Bitmap memoryBitmap = new Bitmap(chartParams.Width, chartParams.Height);
            using (Graphics memoryGraphics = Graphics.FromImage(memoryBitmap)) {
                g.ReSize(memoryGraphics, r);
                DoDrawPanel(memoryGraphics, g);
                if (showTransparency && g.Fill.Color.A != 255) {
                    //透明图片
                    FillImageToGraphics(memoryGraphics);
                }
                g.Draw(memoryGraphics);
            }

            MemoryStream ms = new MemoryStream();
            memoryBitmap.Save(ms, imageFormat);
            ms.WriteTo(outputStream);

            return g;
        }

        void FillImageToGraphics(Graphics g) {
            // Tiles an image embedded in the executing assembly across the whole bitmap, and
            // throws if that resource is missing.
            string resourceImageKey = "ZedGraph.ZedGraph.transparency.png";

            Stream input = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceImageKey);
            if (input == null) InternalError("Does the Build Action of the resource " + resourceImageKey + " is set to Embedded Resource ?");
            using (System.Drawing.Image backgroundImage = new Bitmap(input)) {
                using (TextureBrush brush = new TextureBrush(backgroundImage, System.Drawing.Drawing2D.WrapMode.Tile)) {
                    g.FillRectangle(brush, 0, 0, chartParams.Width, chartParams.Height);
                }
            }
            input.Close();
        }

        ChartMode GetChartMode(string mode) {
            int imode;
            // A missing or non-numeric value falls back to the saved mode. Any integer is cast
            // without a range check; for example, "2" gives (ChartMode)2.
            if (mode == null || !int.TryParse(mode, out imode)) {
                return chartParams.Mode;
            } else {
                return (ChartMode)imode;
            }        
        }

        bool GetIsValueVisible(string b) {
            // With no query value, values are shown unless the pie label type is Name. Otherwise
            // only the exact string "true" turns them on.
            if (b == null) {
                return chartParams.pieLabelType != PieLabelType.Name;
            } else {
                return b == "true";
            }
        }

        public override void Initialize()
        {
            base.Initialize();
            Response.ContentType = "image/x-png";
            PieColors.AddRange(new[]{Color.Red, Color.Blue, Color.Green, Color.Yellow, Color.SaddleBrown, Color.Violet, Color.Black});
            base.Initialize();
            // The lookup tries the session key from ID first and falls back to SID.
            chartParams = (ChartParams)Session[Request.QueryString["ID"]];
            if (chartParams == null) {
                chartParams = (ChartParams)Session[Request.QueryString["SID"]];
                if (chartParams == null) {
                    InternalError("找不到Chart控件！");
                }
            }

            chartMode = GetChartMode(Request.QueryString["Mode"]);
            isValueVisible = GetIsValueVisible(Request.QueryString["IsValueVisible"]);

            
            decimal zoomFactor;
            // A missing, non-numeric, non-positive or over-100 zoom becomes 1. For example,
            // SavedWidth 400 with ZoomFactor 1.5 gives Width 600. The result is written back into
            // the session object.
            if (!decimal.TryParse(Request.QueryString["ZoomFactor"], out zoomFactor)
                || zoomFactor <= 0
                || zoomFactor > 100) {
                zoomFactor = 1;
            }
            chartParams.Width = (int)Math.Round(chartParams.SavedWidth * zoomFactor);
            chartParams.Height = (int)Math.Round(chartParams.SavedHeight * zoomFactor);

            

            ChartDataSourceBase dataSource = chartParams.DataSource;

            ChartCommon.InitDataSource(dataSource, Request);
     
            //初始化
            if (dataSource is IChartParamsInit) {
                ((IChartParamsInit)dataSource).SetChartParams(chartParams);
            }

            // The chart is rendered as PNG with the transparency option, and the response is then
            // ended.
            CreateGraph(Response.OutputStream, ImageFormat.Png, true);
            this.End();
        }
    }
}
