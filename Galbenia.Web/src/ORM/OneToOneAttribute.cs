/*
 * A property attribute for a one-to-one link. The constructor passes the field name to
 * FieldAttribute first, then rejects a null or empty name.
 */
using System;

namespace Galbenia.Web.ORM
{
	/// <summary>
	/// 一对一关系：fieldName 为本表中保存外表主键值的字段，属性类型为外表的实体接口。
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public sealed class OneToOneAttribute : FieldAttribute
	{
		public OneToOneAttribute(string fieldName)
			: base(fieldName)
		{
			if (string.IsNullOrEmpty(fieldName))
				throw new ArgumentNullException("fieldName");
		}

		/// <summary>
		/// 外表中对应的字段；不设时为外表的主关键字。
		/// </summary>
		public string ForeignKey { get; set; }
	}
}
