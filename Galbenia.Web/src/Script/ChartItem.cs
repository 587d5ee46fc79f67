/*
 * A chart item holds one series: its title, its colour both as a Color and as a "#RRGGBB" string,
 * and its points. AddCoordinate stores the x label in a label list and the y value in Data under
 * the label's 1-based position, so labels and values stay aligned by position. Tips and bar
 * colours live in separate lists that the longer AddCoordinate overloads create on first use. Bar
 * colours are also kept in a dictionary keyed by x label. Clear resets all of these so the item
 * can be filled again.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Galbenia.Web.Script
{
	/// <summary>
	/// 图表数据类
	/// 收集一个项目（一条线、一根直方图、一块饼）的相关数据
	/// </summary>
	[Serializable]
	public class ChartItem
	{
		private Color color;

		private System.String title;

        private System.String webColor;

        /// <summary>
        /// Keys are x positions. AddCoordinate uses 1, 2, 3 and so on in call order.
        /// </summary>
        private IDictionary<double, double> data = new Dictionary<double, double>();

		private List<string> axisXLabels = new List<string>();
		
		/// <summary>
		/// Null until the first tip is added, and set back to null by Clear, so the Tips getter can
		/// return null.
		/// </summary>
		private List<string> tips = null;

		/// <summary>
		/// Null until the first bar colour is added, and set back to null by Clear, so BarColors
		/// can return null.
		/// </summary>
		private List<string> barColors = null;

		/// <summary>
		/// Keyed by x label. Dictionary.Add throws for a label that already has a colour.
		/// </summary>
		private Dictionary<string, string> _barColorDictionary;

		internal Dictionary<string, string> BarColorDictionary
		{
			get { return _barColorDictionary; }
			private set { _barColorDictionary = value; }
		}
		

        /// <summary>
        /// 构造新实例
        /// </summary>
        public ChartItem()
        {
			// This dictionary exists from construction, unlike the tip and bar-colour lists.
			this.BarColorDictionary = new Dictionary<string, string>();
        }

        /// <summary>
        /// 添加坐标。
        /// 
        /// X坐标由文字表示
        /// </summary>
        /// <param name="axisXCoordinate">X坐标</param>
        /// <param name="axisYCoordinate">Y坐标</param>
        public void AddCoordinate(string axisXCoordinate, double axisYCoordinate)
        {
            AxisXLabels.Add(axisXCoordinate);
            // The key is the label count after adding, so the first point goes under 1.
            // AddCoordinate("Jan", 5) then AddCoordinate("Feb", 7) gives labels [Jan, Feb] and
            // Data {1:5, 2:7}.
            this.data.Add(AxisXLabels.Count, axisYCoordinate);
        }
		/// <summary>
		/// 添加坐标。
		/// 
		/// X坐标由文字表示
		/// </summary>
		/// <param name="axisXCoordinate">X坐标</param>
		/// <param name="axisYCoordinate">Y坐标</param>
		public void AddCoordinate(string axisXCoordinate, double axisYCoordinate, string tip)
		{
			AddCoordinate(axisXCoordinate, axisYCoordinate);
			// Tips line up with labels only if every point of this item was added with a tip,
			// because calls without one add no entry.
			if (tips == null)
			{
				tips = new List<string>();
			}
			tips.Add(tip);
		}
		/// <summary>
		/// 添加坐标。
		/// 
		/// X坐标由文字表示
		/// </summary>
		/// <param name="axisXCoordinate">X坐标</param>
		/// <param name="axisYCoordinate">Y坐标</param>
		/// <param name="barColor">柱子颜色。如果柱子颜色为空，则用默认颜色填充。</param>
		public void AddCoordinate(string axisXCoordinate, double axisYCoordinate, string tip, string barColor)
		{
			AddCoordinate(axisXCoordinate, axisYCoordinate, tip);
			if (barColors == null)
			{
				barColors = new List<string>();
			}
			// A repeated x label makes this Add throw after the point and its tip have already
			// been stored.
			BarColorDictionary.Add(axisXCoordinate, barColor);
			barColors.Add(barColor);
		}

		/// <summary>
		/// 添加坐标。
		/// 
		/// X坐标由文字表示
		/// </summary>
		/// <param name="axisXCoordinate">X坐标</param>
		/// <param name="axisYCoordinate">Y坐标</param>
		public void AddCoordinate(string axisXCoordinate, decimal axisYCoordinate)
		{
            // The decimal is converted to double, so digits beyond double precision are rounded.
            AddCoordinate(axisXCoordinate, Convert.ToDouble(axisYCoordinate));
        }

		/// <summary>
		/// 清除该项目中已有数据。
		/// </summary>
		public void Clear()
		{
			// Points, labels, tips, bar colours and the colour dictionary are all emptied here.
			this.data.Clear();
			this.axisXLabels.Clear();
			// The tip and bar-colour lists are dropped rather than emptied, so the next tip or bar
			// colour creates them again.
			this.tips = null;
			this.barColors = null;
			this.BarColorDictionary.Clear();
		}

        /// <summary>
        /// 取该项目的横坐标标签集合
        /// </summary>
        internal List<String> AxisXLabels
        {
            get
            {
                return axisXLabels;
            }
        }

		/// <summary>
		/// 取该项目的提示集合
		/// </summary>
		internal List<String> Tips
		{
			get
			{
				return tips;
			}
		}

		/// <summary>
		/// 取该项目的柱颜色集合
		/// </summary>
		internal List<String> BarColors
		{
			get
			{
				return barColors;
			}
		}

        /// <summary>
        /// 取该项目的坐标集合
        /// </summary>
        internal IDictionary<double, double> Data
        {
            get
            {
                return data;
            }
        }
		/// <summary>
		/// 取或置图表颜色
		/// </summary>
		public Color Color
        {
            get
            {
                return color;
            }
            set
            {
                color = value;
            }
        }

        /// <summary>
        /// 取或置图表Web颜色
        /// </summary>
        public String WebColor
        {
            get
            {
                return webColor;
            }
            set
            {
                webColor = value;
            }
        }

		/// <summary>
		/// 取或置该项目对应的文字描述
		/// </summary>
		public String Title
        {
            get
            {
                return title;
            }
            set
            {
                title = value;
            }
        }
    }
}
