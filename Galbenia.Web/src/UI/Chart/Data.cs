/*
 * Serves chart data as a JSON response for a chart whose settings were stored in session.
 * Initialize finds the FlashChartParams by the ID or SID query value and applies query-string
 * overrides. It then returns a configured data file verbatim, or JSON built by MakeData: bars, pie
 * slices or curve lines become an "elements" list, bar and curve modes also get x and y axes, and
 * an optional template has its ${...} placeholders filled from that object. Any exception becomes
 * an empty bar chart whose title shows the message.
 */
using System;
using System.IO;
using System.Text;
using Galbenia.Web.Ajax;
using Galbenia.Web.Handlers;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;
using Galbenia.Web.Script.Core;

namespace Galbenia.Web.UI.Chart
{
	/// <summary>
	/// Flash图表的数据源输出
	/// </summary>
	[Resolve]
	public class Data : BinaryContent
	{
		
		/// <summary>
		/// Returns true only when the value is present and parses as an int; an absent value leaves
		/// -1 and a failed parse leaves 0, and callers ignore both because the result is false.
		/// </summary>
		private bool GetInt(
			string name,
			out int value)
		{
			value = -1;

			var s = Request.QueryString[name];
			if (!String.IsNullOrEmpty(s))
			{
				return int.TryParse(s, out value);
			}
			else
				return false;
		}

		public override void Initialize()
		{
			base.Initialize();

			var encoding = Encoding.UTF8;
			// The header charset and the body encoding come from the same object, so they always
			// agree.
			Response.ContentType = "application/json; charset=" + encoding.WebName;
			Response.ContentEncoding = encoding;
			string result;

			try
			{
				// A missing session key yields null, so ID is tried first and SID only as a
				// fallback; the cast throws if the stored object has another type.
				var chartParams = (FlashChartParams)Session[Request.QueryString["ID"]];
				if(chartParams == null)
				{
					chartParams = (FlashChartParams)Session[Request.QueryString["SID"]];
					if (chartParams == null)
					{
						// InternalError always throws, so the code below never sees a null
						// chartParams.
						InternalError("找不到FlashChart控件！");
					}
				}

				int value;
				if (GetInt("Mode", out value))
				{
					// The integer is cast without a range check; a value outside the handled modes
					// produces no elements in DealElementsData.
					chartParams.Mode = (ChartMode)value;
				}

				if (GetInt("BarStyle", out value))
				{
					chartParams.BarStyle = (BarStyle)value;
				}

				string title = Request.QueryString["Title"];
				if(!String.IsNullOrEmpty(title))
				{
					chartParams.Title = title;
				}

				string showPieLabel = Request.QueryString["ShowPieLabel"];
				if (!String.IsNullOrEmpty(showPieLabel))
				{
					// Only the exact lowercase "true" turns pie labels on; any other non-empty
					// value turns them off, and an empty value leaves the setting alone.
					chartParams.ShowPieLabel = (showPieLabel == "true");
				}

				string dataFile = chartParams.DataFile;

				if(!String.IsNullOrEmpty(dataFile))
				{
					// DataFile is resolved against the application base directory with forward
					// slashes turned into backslashes; its contents go out unchanged, bypassing
					// the data source and the template.
					string filename = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, dataFile.Replace('/', '\\'));
					result = GetFileDataByEncoding(filename);
				}
				else
				{
					result = MakeData(chartParams);
				}

			}
			catch (Exception ex)
			{
				// Only the exact type Exception, as raised by InternalError, counts as an expected
				// message: it is shown grey on white and not logged, while any derived exception
				// is shown red on yellow and logged with the request.
				bool isCommonException = ex.GetType() == typeof (Exception);
				IHashObject data = new HashObject();
				data["bg_colour"] = isCommonException ? "#ffffff" : "#ffff00";
				SetTitle(data, ex.Message, "color: " + (isCommonException ? "#999999" : "#ff0000") + "; font-family: 宋体; font-size: 15px;");
				data["x_axis"] = GetXAxis();
				data["y_axis"] = GetYAxis();

				IHashObjectList elements = new HashObjectList();
				IHashObject element = new HashObject();
				element["type"] = "bar";
				// An empty bar element plus both axes keeps the error output a complete chart
				// whose title carries the message.
				element["values"] = new double[0];
				elements.Add(element);

				data["elements"] = elements;
				result = JavaScriptSerializer.CreateInstance().Serialize(data);
				if (!isCommonException)
				{
					Common.InternalUtils.LogError("FlashChart数据输出出错", ex, Request);
				}
			}

			Response.Write(result);
			// The response is ended right after the body is written, so nothing further is
			// appended to the JSON.
			End();
		}

		private static string GetFileDataByEncoding(string filename)
		{
		    string result;
            // The stream is opened only so IsUTF8Stream can inspect it; the text is read by
            // opening the path again, using InternalUtils.DefaultEncoding for detected UTF-8 and
            // the system default code page otherwise.
            using (var stream = new FileStream(filename, FileMode.Open, FileAccess.Read))
            {
                if (JavaScriptResouce.IsUTF8Stream(stream))
                {
                    result = System.IO.File.ReadAllText(filename, Common.InternalUtils.DefaultEncoding);
                }
                else
                {
                    result = System.IO.File.ReadAllText(filename, Encoding.Default);
                }
            }
			return result;
		}

		private string MakeData(FlashChartParams chartParams)
		{
			var dataSource = chartParams.DataSource;
			// The data source is initialised with the current request before its items are
			// counted.
			ChartCommon.InitDataSource(dataSource, Request);

			if(dataSource.ChartItems.Count == 0)
			{
				// An empty item list ends here as a plain Exception, which Initialize shows as a
				// grey message chart.
				InternalError("没有数据！");
			}

			return MakeReportData(chartParams);
		}

		private string MakeReportData(FlashChartParams chartParams)
		{
			IHashObject data = new HashObject();
			data["bg_colour"] = "#ffffff";

			string title = chartParams.Title;
			if(!String.IsNullOrEmpty(title))
			{
				SetTitle(data, title);
			}

			// num_decimals is written only for a positive DecimalScale, so otherwise the template
			// placeholder becomes empty.
			if (chartParams.DecimalScale > 0)
			{
				data["num_decimals"] = chartParams.DecimalScale;
			}

			DealElementsData(chartParams, data);

			string templateFile = chartParams.TemplateFile;
			if(!String.IsNullOrEmpty(templateFile))
			{
				// With a template, the JSON object is not returned; only selected parts of it are
				// spliced into the template text.
				return MakeTemplateData(templateFile, data, chartParams);
			}
			else
				return JavaScriptSerializer.CreateInstance().Serialize(data);
		}

		private string MakeTemplateData(
			string templateFile,
			IHashObject data,
			FlashChartParams chartParams)
		{
			var filename = Path.Combine(
				AppDomain.CurrentDomain.BaseDirectory,
				templateFile.Replace('/', '\\'));

			string result = GetFileDataByEncoding(filename);

			// Placeholders are replaced as raw text, so the template must supply surrounding
			// quotes where a JSON string is expected, as GetTitle returns the title without its
			// quotes.
			result = result
				.Replace("${title.text}", GetTitle(data))
				.Replace("${num_decimals}", GetNumDecimals(data))
				
				.Replace("${y_min}", GetYmin(data))
				.Replace("${y_max}", GetYmax(data))
				.Replace("${steps}", GetYSteps(data))

				.Replace("${x_axis.labels.labels}", GetXAsisLabels(data, chartParams))

				.Replace("${elements}", GetElements(data));

			return result;
		}

		private string GetYSteps(IHashObject data)
		{
			// Pie charts never get a y_axis, so these three helpers return "0" then; otherwise
			// min, max and steps come from InitXYAxis.
			if (!data.ContainsKey("y_axis"))
				return "0";

			return ((HashObject)data["y_axis"])["steps"].ToString();
		}

		private string GetYmax(IHashObject data)
		{
			if (!data.ContainsKey("y_axis"))
				return "0";

			return ((HashObject)data["y_axis"])["max"].ToString();
		}

		private string GetYmin(IHashObject data)
		{
			if (!data.ContainsKey("y_axis"))
				return "0";

			return ((HashObject)data["y_axis"])["min"].ToString();
		}

		private string GetXAsisLabels(
			IHashObject data,
			FlashChartParams chartParams)
		{
			if (!data.ContainsKey("elements"))
				return "[]";

			// The labels come from the first chart item; the "elements" key only tells whether
			// anything was plotted.
			return JavaScriptSerializer.CreateInstance().Serialize(
				chartParams.DataSource.ChartItems[0].AxisXLabels.ToArray());
		}

		private string GetElements(IHashObject data)
		{
			if (!data.ContainsKey("elements"))
				return "";

			return JavaScriptSerializer.CreateInstance().Serialize(
				data["elements"]);
		}

		private string GetNumDecimals(IHashObject data)
		{
			if(!data.ContainsKey("num_decimals"))
				return "";
			return data["num_decimals"].ToString();
		}

		private string GetTitle(IHashObject data)
		{
			if (!data.ContainsKey("title"))
				return "";
			var json = JavaScriptSerializer.CreateInstance().Serialize(
				((HashObject)data["title"])["text"].ToString());
			// Serialising and then trimming the first and last character keeps the serializer's
			// string escaping but drops the enclosing quote characters.
			return json.Substring(1, json.Length - 2);
		}

		private void DealElementsData(
			FlashChartParams chartParams,
			IHashObject data)
		{
			var elements = new HashObjectList();

			// Bar and curve modes get axes; pie skips InitXYAxis, and any other mode value adds
			// nothing.
			switch (chartParams.Mode)
			{
				case ChartMode.Bar:
					InitXYAxis(chartParams, data);
					AddBarItems(chartParams, elements);
					break;

				case ChartMode.Pie:
					AddPieItems(chartParams, elements);
					break;

				case ChartMode.Curve:
					InitXYAxis(chartParams, data);
					AddCurveItems(chartParams, elements);
					break;
			}

			// The key is omitted when no element was made, and the template helpers then fall back
			// to "" or "[]".
			if(elements.Count > 0)
			{
				data["elements"] = elements;
			}
			

		}

		private void InitXYAxis(
			FlashChartParams chartParams,
			IHashObject data)
		{
			var dataSource = chartParams.DataSource;

			IHashObject xAxis = GetXAxis();
			
			IHashObject labels = new HashObject();
			labels["size"] = 12;
			labels["rotate"] = chartParams.RotateX;
			// All series share the first item's x labels; ChartItems must be non-empty, which
			// MakeData checks before getting here.
			labels["labels"] = dataSource.ChartItems[0].AxisXLabels.ToArray();
			xAxis["labels"] = labels;

			data["x_axis"] = xAxis;

			

			IHashObject yAxis = GetYAxis();
			
			// Starting from the opposite extremes lets the first value replace both; with no data
			// they stay extreme and are reset below to 0 and 10.
			double min = Double.MaxValue;
			double max = Double.MinValue;

		    foreach (var chartItem in dataSource.ChartItems)
			{
				foreach (var de in chartItem.Data)
				{
					var value = de.Value;

					if (value < min)
					{
						min = value;
					}

					if (value > max)
					{
						max = value;
					}
				}
			}

		    // The axis always spans zero: all-positive data starts at 0, and data with no positive
		    // value gets a top of 10.
		    if (min > 0)
		    {
		        min = 0;
		    }

		    if (max <= 0)
		    {
		        max = 10;
		    }

		    // A near-zero span would give CalcStepSize a meaningless input, so the top is raised
		    // by 10.
		    if (max - min < 1e-08)
		    {
		        max += 10;
		    }

		    var range = Math.Abs(max - min);

	        // Aims for about ten steps across the range.
	        double step = CalcStepSize(range, 10);

		    // Rounds min down and max up to multiples of step: values from 3 to 37 give min 0 and
		    // max 37, range 37, step 5; min stays 0, and MyMod(37,5) is 2, so max becomes 40. A
		    // min of -7 with step 5 has MyMod 3 and becomes -10.
		    min -= MyMod(min, step);
		    max = MyMod(max, step) == 0 ? max : max + step - MyMod(max, step);

			yAxis["min"] = min;
			yAxis["max"] = max;

			// The step goes through ConvertValue so it serialises as a decimal like the plotted
			// values.
			yAxis["steps"] = ConvertValue(step);

			data["y_axis"] = yAxis;
		}

		private static double CalcStepSize(double range, double targetSteps)
		{
			// Range 37 with target 10: tempStep 3.7, magnitude 0, magPow 1, the rounded digit is 4
			// and is promoted to 5, so the step is 5. Range 1230 gives tempStep 123, magPow 100,
			// digit 1, step 100. Digits 6 to 9 become 10, 3 to 5 become 5, and 2 and 1 stay.
			double tempStep = range / targetSteps;

			// Get the magnitude of the step size
			double mag = Math.Floor(Math.Log10(tempStep));
			double magPow = Math.Pow(10, mag);

			// Calculate most significant digit of the new step size
			double magMsd = (int)(tempStep / magPow + 0.5);

			// promote the MSD to either 1, 2, or 5
			if (magMsd > 5d)
				magMsd = 10;
			else if (magMsd > 2)
				magMsd = 5;
			else if (magMsd > 1)
				magMsd = 2;

			return magMsd * magPow;
		}

		private static IHashObject GetXAxis()
		{
			// The x axis uses a heavier stroke (2) than the y axis (1); both share the grid colour
			// from GetAxis.
			return GetAxis("#0099FF", 2);
		}

		private static IHashObject GetYAxis()
		{
			return GetAxis("#9ABD2E", 1);
		}

		private static IHashObject GetAxis(
			string colour,
			int stroke)
		{
			IHashObject result = new HashObject();
			result["colour"] = colour;
			result["stroke"] = stroke;
			result["grid-colour"] = "#F9F5FF";

			return result;
		}

		/// <summary>
		/// Floored modulo whose result takes the sign of y, unlike C#'s %, so rounding also works
		/// for negatives: MyMod(-7,5) is 3 where -7 % 5 is -2. A y of 0 returns 0.
		/// </summary>
		private static double MyMod(double x, double y)
		{
			if (y == 0)
				return 0;

			var n = x / y;

			return y * (n - Math.Floor(n));
		}

		private void AddPieItems(
			FlashChartParams chartParams,
			IHashObjectList elements)
		{
			var dataSource = chartParams.DataSource;
			foreach (var chartItem in dataSource.ChartItems)
			{
				var item = new HashObject();
				item["type"] = "pie";

				item["font-family"] = "宋体";
				item["font-size"] = 12;
				// The default tip shows label, value and percent placeholders; a non-empty PieTip
				// replaces it.
				item["tip"] = String.IsNullOrEmpty(chartParams.PieTip) ? "#label#<br>#val# (#percent#)" : chartParams.PieTip;
				item["alpha"] = 0.6d;
				item["start-angle"] = 100;
				item["gradient-fill"] = true;
				item["no-labels"] = !chartParams.ShowPieLabel;

				item["colours"] = AddPieColors(chartItem);

				item["animate"] = AddPieAnimate();

				item["values"] = AddPieValues(chartItem);

				// A radius is written only when positive; otherwise none is sent.
				if(chartParams.PieRadius > 0)
				{
					item["radius"] = chartParams.PieRadius;
				}

				elements.Add(item);
			}
		}

		private void AddBarItems(
			FlashChartParams chartParams,
			IHashObjectList elements)
		{
			var dataSource = chartParams.DataSource;
			// With one series each bar carries its own colour and tip; with several, bars are
			// plain numbers and the colour comes from the series element.
			bool isSingle = dataSource.ChartItems.Count == 1;

			// Any BarStyle other than Normal is sent as "bar_glass".
			string barType = chartParams.BarStyle == BarStyle.Normal ? "bar" : "bar_glass";

			foreach (var chartItem in dataSource.ChartItems)
			{
				var item = new HashObject();

				InitElement(chartItem, barType, item);

				item["tip"] = "#val#";
				item["alpha"] = 0.8d;
				item["values"] = AddBarValues(chartItem, isSingle, chartParams);

				elements.Add(item);
			}
		}

		private void AddCurveItems(
			FlashChartParams chartParams,
			IHashObjectList elements)
		{
			var dataSource = chartParams.DataSource;
			int index = 0;
			bool isSingle = dataSource.ChartItems.Count == 1;

			foreach (var chartItem in dataSource.ChartItems)
			{
				var item = new HashObject();

				InitElement(chartItem, "line", item);
				item["width"] = chartParams.CurveWidth;

				string hintText = null;
				// Series titles are prefixed to point tips only when several lines share the
				// chart.
				if (!isSingle && !string.IsNullOrEmpty(chartItem.Title))
				{
					hintText = chartItem.Title + "<br>";
				}

				item["dot-style"] = GetDotStyle(index, hintText);

				item["values"] = AddCurveValues(chartItem);

				elements.Add(item);
				index++;
			}
		}

		private static IHashObject GetDotStyle(int index, string hintText)
 		{
 			var dotStyle = new HashObject();
 
 			// Marker styles cycle every seven series, so series 7 looks like series 0.
 			index %= 7;
 			switch (index)
 			{
 				case 0:
					InitDotStyle(dotStyle, "hollow-dot", 4);
 					break;
 
 				case 1:
					InitDotAnchor(dotStyle, 3);
 					break;
 
 				case 2:
					InitDotAnchor(dotStyle, 4);
 					break;
 
				case 3:
					InitDotStyle(dotStyle, "bow", 6);
 					break;
 
 				case 4:
					InitDotStyle(dotStyle, "star", 6);
 					break;
 
 				case 5:
					InitDotStyle(dotStyle, "solid-dot", 4);
 					break;
 
 				case 6:
					InitDotAnchor(dotStyle, 5);
 					break;
 			}
 
 			dotStyle["width"] = 1;
 			// A null hintText concatenates as empty, so single-series tips show only the x label
 			// and the value.
 			dotStyle["tip"] = hintText + "#x_label#<br>#val#";
 
 			return dotStyle;
 		}

 		private static void InitDotAnchor(IHashObject dotStyle, int sides)
 		{
			// Anchor markers always use dot size 5; only the side count varies (3, 4 or 5).
			InitDotStyle(dotStyle, "anchor", 5);
 			dotStyle["sides"] = sides;
 		}
 
 		private static void InitDotStyle(IHashObject dotStyle, string type, int dotSize)
 		{
 			dotStyle["type"] = type;
 			dotStyle["dot-size"] = dotSize;
 		}

		private static void InitElement(
			ChartItem chartItem,
			string type,
			IHashObject element)
		{
			element["type"] = type;

			if (!String.IsNullOrEmpty(chartItem.Title))
			{
				element["text"] = chartItem.Title;
			}

			element["font-size"] = 12;
			element["colour"] = chartItem.WebColor;
		}

		private static void SetTitle(IHashObject data, string title)
		{
			SetTitle(data, title, "color: #778877; font-family: 宋体; font-size: 15px; text-align:center;");
		}

		private static void SetTitle(
			IHashObject data,
			string title,
			string style)
		{
			var t = new HashObject();
			t["text"] = title;
			t["style"] = style;

			data["title"] = t;
		}

		private static string[] AddPieColors(ChartItem chartItem)
		{
			int count = chartItem.AxisXLabels.Count;
			var result = new string[count];
			for (int i = 0; i < count; i++)
			{
				string color;
				// Colours are indexed by label rather than by plotted slice: a label found in
				// BarColorDictionary gets that colour, others get MakeColor2 of their position.
				if (chartItem.BarColorDictionary.TryGetValue(chartItem.AxisXLabels[i], out color))
				{
					result[i] = color;
				}
				else
				{
					result[i] = ChartCommon.MakeColor2(i);
				}
			}

			return result;
		}

		private static IHashObjectList AddPieAnimate()
		{
		    IHashObjectList result = new HashObjectList();
		    IHashObject item = new HashObject();
			item["type"] = "fade";
			result.Add(item);

			return result;
		}

		private static IHashObjectList AddPieValues(ChartItem chartItem)
		{
			var result = new HashObjectList();

			bool hasValue = false;
			foreach (var de in chartItem.Data)
			{
				if (de.Value > 0)
				{
					hasValue = true;
					break;
				}
			}

			int pos = 0;
			foreach (var de in chartItem.Data)
			{
				double value = de.Value;
				// Zero slices are always dropped, and negative ones are dropped whenever any value
				// is positive; pos still advances so labels and tips stay aligned with Data.
				// Values 5, 0, -2, 3 keep only the first and last, labelled with labels 0 and 3.
				// If no value is positive, the negatives are kept.
				if (value == 0 || (value < 0 && hasValue))
				{
					// 去除值为0的饼
					// 或者去除值为负数，但是当前还有其他数据大于0的情况
					pos++;
					continue;
				}

				var item = new HashObject();
				item["value"] = ConvertValue(value);

				item["label"] = chartItem.AxisXLabels[pos];

				string tip = chartItem.Tips != null && pos < chartItem.Tips.Count
					? chartItem.Tips[pos] : null;
				if (!String.IsNullOrEmpty(tip))
				{
					item["tip"] = tip;
				}

				result.Add(item);
				pos++;
			}
			return result;
		}

		private static object AddBarValues(
			ChartItem chartItem,
			bool isSingle,
			FlashChartParams chartParams)
		{
			if (isSingle)
			{
				int pos = 0;
				var result = new HashObjectList();
				foreach (var de in chartItem.Data)
				{
					var item = new HashObject();
					item["top"] = ConvertValue(de.Value);

					// Colour precedence is the per-bar BarColors entry, then chartParams.BarColor,
					// then MakeColor2(pos); a missing or short BarColors or Tips list is
					// tolerated.
					string color = chartItem.BarColors != null && pos < chartItem.BarColors.Count
						? chartItem.BarColors[pos] : null;
					if (String.IsNullOrEmpty(color))
					{
						color = String.IsNullOrEmpty(chartParams.BarColor)
							? ChartCommon.MakeColor2(pos) : chartParams.BarColor;
					}
					item["colour"] = color;

					string tip = chartItem.Tips != null && pos < chartItem.Tips.Count ?
						chartItem.Tips[pos] : null;

					if (!String.IsNullOrEmpty(tip))
					{
						item["tip"] = tip;
					}

					result.Add(item);
					pos++;
				}

				return result;
			}
			else
			{
				return AddValues(chartItem);
			}
		}

		private static object ConvertValue(double value)
		{
			// Convert.ToDecimal rounds a double to 15 significant digits, so 0.1 + 0.2 serialises
			// as 0.3 rather than 0.30000000000000004; it throws OverflowException for NaN,
			// infinities and values beyond the decimal range.
			return Convert.ToDecimal(value);
		}

		private static object AddCurveValues(ChartItem chartItem)
		{
			// Per-point tips are used only when Tips is non-empty, and then Tips needs an entry
			// for every data point because Tips[pos] is read without a bounds check.
			if(chartItem.Tips != null && chartItem.Tips.Count > 0)
			{
				int pos = 0;
				var result = new HashObjectList();

				foreach (var de in chartItem.Data)
				{
					var item = new HashObject();
					item["value"] = ConvertValue(de.Value);
					item["tip"] = chartItem.Tips[pos];

					result.Add(item);
					pos++;
				}

				return result;
			}
			else
			{
				return AddValues(chartItem);
			}
		}

		private static object AddValues(ChartItem chartItem)
		{
			int pos = 0;
			// A plain array of decimals, one per data point, in Data order.
			var result = new object[chartItem.Data.Count];
			foreach (var de in chartItem.Data)
			{
				result[pos] = ConvertValue(de.Value);
				pos++;
			}
			return result;
		}

		private void InternalError(string s)
		{
			// Raises the plain Exception type, which Initialize shows as a grey message without
			// logging.
			throw new Exception(s);
		}
	}
}
