using System.Web.UI;

namespace Galbenia.Web.Script.UI
{
	/// <summary>
	/// 超链接列。
	/// </summary>
	public class HyperLinkColumn : Column
	{
		private string onClick;
		
		/// <summary>
		/// Link columns start read-only; markup can still set ReadOnly back to false.
		/// </summary>
		public HyperLinkColumn()
		{
			ReadOnly = true;
		}
		
		/// <summary>
		/// 返回脚本代码使用的类型路径
		/// </summary>
		/// <returns>返回脚本代码使用的类型路径</returns>
		protected override string GetScriptTypeName()
		{
			return "HyperLinkColumn";
		}
		
		/// <summary>
		/// 重载自 ScriptControl 类。
		/// </summary>
		protected override void InitScript()
		{
			base.InitScript();
			AddScriptEvent("click", onClick);
		}
		
		/// <summary>
		/// 获取或设置列被单击后所触发的事件处理程序名称。
		/// </summary>
		public string OnClick
		{
			get{ return onClick; }
			set { onClick = value; }
		}
	}
}
