using System.Security.Permissions;

namespace Galbenia.Web.Script
{
	/// <summary>
	/// 脚本执行过程中的异常类型。
	/// </summary>
	public class AbortException : ScriptException
	{
		/// <summary>
		/// 初始化 AbortException 类的新实例。
		/// </summary>
		public AbortException()
			: base("哑异常，终止调用堆栈")
		{
		}
	}
}
