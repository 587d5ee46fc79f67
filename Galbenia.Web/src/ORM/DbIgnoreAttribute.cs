/*
 * A sealed FieldAttribute subclass whose constructors pass an optional field name, or null, to the
 * base.
 */
namespace Galbenia.Web.ORM
{
	/// <summary>表示数据库忽略的字段属性</summary>
	public sealed class DbIgnoreAttribute : FieldAttribute
	{
		public DbIgnoreAttribute() : base(null) {}
		public DbIgnoreAttribute(string fieldName) : base(fieldName) {}
	}
}
