/*
 * Thrown for a faulty entity mapping, carrying only a message.
 */
using System;

namespace Galbenia.Web.ORM
{
	/// <summary>
	/// 实体映射定义有误，例如没有主关键字。
	/// </summary>
	[Serializable]
	public class ORMException : Exception
	{
		public ORMException(string message)
			: base(message)
		{
		}
	}
}
