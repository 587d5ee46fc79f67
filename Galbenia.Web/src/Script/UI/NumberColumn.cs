/*
 * Defines numeric grid columns. NumberColumn holds range, precision and formatting settings,
 * defaults to right-aligned text and a range filter, and turns these settings into script
 * properties in InitScript. It adds the optional properties only when they differ from their unset
 * markers. Precision and scale fall back to Settings values unless set to a positive number, and
 * an integer column with a maximum derives its precision from that maximum. PercentColumn changes
 * only the script type name.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Galbenia.Web.Script.UI
{
	/// <summary>
	/// 表示数字列
	/// </summary>
	public class NumberColumn : Column
	{
		private NumberType numberType;
		private int decimalDigits;
		private string currencyMarker;
		private string preFlagDataField;
		
		private int decimalPrecision;
		private int decimalScale;
		private bool displayThousandSeperator;
		private bool displayEmptyForZero;//为0显示空
		private string onEnterPress;
		private decimal minValue;
		private decimal maxValue;		
		private string summarySpliteChar;
		private bool showCalculator;
		
		public NumberColumn()
		{
			currencyMarker = null;
			preFlagDataField = null;
			// The thousand-separator and calculator defaults are copied from Settings at
			// construction, so changing Settings later does not affect a column that already
			// exists.
			displayThousandSeperator = Settings.DisplayThousandSeperator;
			// These extreme values serve as no-limit markers. InitScript compares against the same
			// constructor calls and sends minValue or maxValue only when the value was changed.
			minValue = new decimal(-1, -1, -1, true, 0);
			maxValue = new decimal(-1, -1, -1, false, 0);
			// A single space is both the initial separator and the default passed to InitScript.
			summarySpliteChar = " ";
			showCalculator = Settings.NumberEditDefaultShowCalculator;
			FilterType = DataFilterType.Range;
		}

		/// <summary>
		/// Numbers default to centered headers and right-aligned text when the alignment is not set
		/// explicitly.
		/// </summary>
		protected override string GetHeaderAlign()
		{
			return "center";
		}

		protected override string GetTextAlign()
		{
			return "right";
		}
		
		/// <summary>
		/// 返回脚本代码使用的类型路径
		/// </summary>
		/// <returns>返回脚本代码使用的类型路径</returns>
		protected override string GetScriptTypeName()
		{
			return "NumberColumn";
		}

		/// <summary>
		/// 重载自 ScriptControl 类。
		/// </summary>
		protected override void InitScript()
		{
			base.InitScript();

			AddScriptProperty("numberType", numberType, NumberType.Float);
			AddScriptProperty("decimalDigits", decimalDigits, 0);
			// Scale is read through the property, so an unset scale falls back to
			// Settings.DecimalScale.
			int dScale = DecimalScale;
			// For a positive-integer column with a maximum, the maximum is rounded and written
			// back to the field. Its digit count becomes DecimalPrecision, which is also stored,
			// and scale drops to 0. MaxValue 999.6 rounds to 1000, giving precision 4 and scale 0.
			if (maxValue != new decimal(-1, -1, -1, false, 0) && numberType == NumberType.PositiveInt)//整数列调整宽度和小数位
			{
				maxValue = Math.Round(maxValue);
				DecimalPrecision = maxValue.ToString().Length;
				dScale = 0;
			}
			int dPrec = DecimalPrecision;
			// Precision is sent only when positive, and scale only when it is positive as well. A
			// precision smaller than the scale throws: precision 10 with scale 2 passes, but 2
			// with 4 throws.
			if (dPrec > 0)
			{
				AddScriptProperty("decimalPrecision", dPrec, 0);
				if (dScale > 0)
				{
					if (dPrec < dScale)
					{
						throw new InvalidOperationException("DecimalPrecision 应大于 DecimalScale");
					}

					AddScriptProperty("decimalScale", dScale, 0);
				}
			}
			AddScriptProperty("displayThousandSeperator", displayThousandSeperator, false);
			AddScriptProperty("summarySpliteChar", summarySpliteChar, " ");
			AddScriptProperty("displayEmptyForZero", displayEmptyForZero, false);
			AddScriptEvent("enterPress", onEnterPress);
			AddScriptProperty("showCalculator", showCalculator, Settings.NumberEditDefaultShowCalculator);
			
			if (minValue != new decimal(-1, -1, -1, true, 0))
			{
				AddScriptProperty("minValue", minValue);
			}
			if (maxValue != new decimal(-1, -1, -1, false, 0))
			{
				AddScriptProperty("maxValue", maxValue);
			}
			// The currency marker and the prefix field are sent only when they are non-empty.
			if (!string.IsNullOrEmpty(currencyMarker))
			{
				AddScriptProperty("currencyMarker", currencyMarker);
			}
			if (!string.IsNullOrEmpty(preFlagDataField))
			{
				AddScriptProperty("preFlagDataField", preFlagDataField);
			}
		}
		
		/// <summary>
		/// 获取或设置标记在金额单元格的货币符号
		/// </summary>
		public string CurrencyMarker
		{
			get{ return currencyMarker; }
			set{ currencyMarker = value; }
		}

		/// <summary>
		/// 获取或设置单元格的前缀标记字段
		/// </summary>
		public string PreFlagDataField
		{
			get{ return preFlagDataField; }
			set{ preFlagDataField = value; }
		}

		/// <summary>
		/// 获取或设置数字列内容在进行汇总时内容之间的间隔符
		/// </summary>
		public string SummarySpliteChar
		{
			get{ return summarySpliteChar; }
			set{ summarySpliteChar = value; }
		}

		/// <summary>
		/// 获取或设置数字列内容最大取值
		/// </summary>
		public decimal MaxValue
		{
			get{ return maxValue; }
			set { maxValue = value; }
		}

		/// <summary>
		/// 获取或设置数字列内容最小取值
		/// </summary>
		public decimal MinValue
		{
			get{ return minValue; }
			set { minValue = value; }
		}

		/// <summary>
		/// 获取或设置数值类型
		/// </summary>
		public NumberType NumberType
		{
			get{ return numberType; }
			set { numberType = value; }
		}
		
		/// <summary>
		/// 获取或设置显示小数位数
		/// </summary>
		public int DecimalDigits
		{
			get{ return decimalDigits; }
			set { decimalDigits = value; }
		}

		public int DecimalPrecision
		{
			// A stored value of 0 or below falls back to the Settings value, so assigning 0
			// restores the configured default.
			get{ return decimalPrecision > 0 ? decimalPrecision : Settings.DecimalPrecision; }
			set { decimalPrecision = value; }
		}

		public int DecimalScale
		{
			// Uses the same fallback for scale, and InitScript reads it before the integer
			// adjustment.
			get{ return decimalScale > 0 ? decimalScale : Settings.DecimalScale; }
			set { decimalScale = value; }
		}

		/// <summary>
		/// 每三位显示逗号分隔符
		/// </summary>
		public bool DisplayThousandSeperator
		{
			get{ return displayThousandSeperator; }
			set { displayThousandSeperator = value; }
		}

		/// <summary>
		/// 获取或设置值为零时是否显示为空
		/// </summary>
		public bool DisplayEmptyForZero
		{
			get{ return displayEmptyForZero; }
			set { displayEmptyForZero = value; }
		}

		/// <summary>
		/// 获取或设置当用户在编辑的过程中按下回车所触发的事件处理函数名称。
		/// </summary>
		public string OnEnterPress
		{
			get{ return onEnterPress; }
			set { onEnterPress = value; }
		}
		
		/// <summary>
		/// 获取或设置一个值，该值指示是否显示计算器
		/// </summary>
		public bool ShowCalculator
		{
			get{ return showCalculator; }
			set { showCalculator = value; }
		}
	}

	/// <summary>
	/// 百分数列
	/// </summary>
	public class PercentColumn : NumberColumn
	{
		/// <summary>
		/// 返回脚本代码使用的类型路径
		/// </summary>
		/// <returns>返回脚本代码使用的类型路径</returns>
		protected override string GetScriptTypeName()
		{
			// Only the client type name differs; all number settings and script properties come
			// from NumberColumn.
			return "PercentColumn";
		}
	}
}
