using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Galbenia.Web.Script.UI
{
	/// <summary>
	/// 表示日期列
	/// </summary>
	public class DateColumn : Column
	{
		private string formater;
		private ValueType valueType = ValueType.Default;
		
		public DateColumn()
		{
			// Date columns filter by range by default.
			FilterType = DataFilterType.Range;
		}

		/// <summary>
		/// 返回脚本代码使用的类型路径
		/// </summary>
		/// <returns>返回脚本代码使用的类型路径</returns>
		protected override string GetScriptTypeName()
		{
			return "DateColumn";
		}

		/// <summary>
		/// 重载自 ScriptControl 类。
		/// </summary>
		protected override void InitScript()
		{
			base.InitScript();

			AddScriptProperty("valueType", valueType, ValueType.Default);
			AddScriptProperty("formater", formater);
		}
		
		/// <summary>
		/// 获取或设置表格日期列中的值类型
		/// </summary>
		public ValueType ValueType
		{
			get{ return valueType; }
			set{ valueType = value; }
		}

		/// <summary>
		/// 获取或设置在表格中将日期格式化时所使用的格式化字符串
		/// </summary>
		public string Formater
		{
			get{ return formater; }
			set { formater = value; }
		}
	}

	/// <summary>
	/// 表示包含时间的日期列
	/// </summary>
	public class DateTimeColumn : DateColumn
	{
		private bool showSecond = true;
		
		public DateTimeColumn()
		{
			// Repeats the range filter already set by the DateColumn constructor.
			FilterType = DataFilterType.Range;
		}
		
		/// <summary>
		/// 返回脚本代码使用的类型路径
		/// </summary>
		/// <returns>返回脚本代码使用的类型路径</returns>
		protected override string GetScriptTypeName()
		{
			return "DateTimeColumn";
		}
		
		/// <summary>
		/// 重载自 ScriptControl 类。
		/// </summary>
		protected override void InitScript()
		{
			base.InitScript();

			AddScriptProperty("showSecond", ShowSecond, true);
		}

		/// <summary>
		/// 获取或设置一个值，该值指示视图中是否显示时间的“秒”部分
		/// </summary>
		public bool ShowSecond
		{
			get{ return showSecond; }
			set{ showSecond = value; }
		}
	}
}
