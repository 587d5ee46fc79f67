/*
 * Marks a one-to-many relation by holding the key of the detail side; a null or empty key is
 * rejected with ArgumentNullException, so DetailKey is never empty.
 */
using System;
using Galbenia.Web.ORM;

namespace Galbenia.Web.ORM
{
	/// <summary>
	/// 一对多关系
	/// </summary>
	public sealed class OneToManyAttribute : FieldAttribute
	{
		/// <summary>
		/// 根据构造函数定义的从表Key生成一个OneToManyAttribute类的实例
		/// </summary>
		/// <param name="detailKey">一个从表的Key</param>
		public OneToManyAttribute(string detailKey)
			: base(null)
		{
			if (string.IsNullOrEmpty(detailKey))
				throw new ArgumentNullException("detailKey");
			this.detailKey = detailKey;
		}

		private string detailKey;
		/// <summary>
		/// 从表的Key
		/// </summary>
		public string DetailKey
		{
			get { return detailKey; }
		}
	}
}
