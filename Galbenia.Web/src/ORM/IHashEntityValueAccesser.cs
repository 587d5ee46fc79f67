using System;

namespace Galbenia.Web.ORM
{
	/// <summary>
	/// 实体属性的读写入口：实体的每个属性读写都经过它，例如由 DbSession 延迟加载主外表关系。
	/// </summary>
	public interface IHashEntityValueAccesser
	{
		/// <param name="key">属性名</param>
		/// <param name="type">属性类型</param>
		object GetValue(HashEntity instance, string key, Type type);

		/// <param name="key">属性名</param>
		void SetValue(HashEntity instance, string key, object value);
	}
}
