/*
 * Defines the exception types raised while running gspx scripts. A template Location can be
 * attached to them, and Message adds it to the text: XML parse errors get only the file info, and
 * all other errors get the whole location. ScriptTagException wraps errors raised by tags, and
 * BreakException is thrown to stop the enclosing loop.
 */
using System;
using System.Xml;

namespace Galbenia.Web.Script
{
	/// <summary>
	/// gspx 脚本执行过程中可能抛出的异常，比如找不到事件处理方法等
	/// </summary>
	public class ScriptException : Exception
	{
		public ScriptException(string message)
			: base(message)
		{
		}
		public ScriptException(Exception innerException)
            : base(innerException.Message, innerException)
		{
		}
        public ScriptException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

		private Location location;
		/// <summary>
		/// 获取或设置异常所处的gspx代码块
		/// </summary>
		public Location Location
		{
			get { return location; }
			set { location = value; }
		}
		public override string Message
		{
			get
			{
				// For XmlException causes only location.FileInfo is added directly; in every other
				// case the full location text follows after a space, and nothing is added when the
				// location is null.
				if (this.InnerException is XmlException)
				{
					return location == null
						? base.Message
						: base.Message + location.FileInfo;
				}
				else
				{
					return base.Message
						+ (location != null ? " " + location.ToString() : null);
				}
			}
		}
	}

	/// <summary>
	/// 执行标记时可能引发的标记异常，比如Label标记访问的控件属性不可写而引发的异常
	/// </summary>
	public class ScriptTagException : ScriptException
	{
		public ScriptTagException(string message)
			: base(message)
		{
		}
		public ScriptTagException(Exception innerException)
            : base(innerException)
		{
		}
	}

	/// <summary>
	/// 脚本引擎创建的异常，内部和tag交互
	/// </summary>
	public class BreakException : ScriptTagException
	{
		public BreakException() : base("Break exception, terminating the parent loop") { }
	}
}
