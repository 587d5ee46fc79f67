namespace Galbenia.Web.ORM
{
	/// <summary>
	/// 实体接口的标记：实体以接口声明属性（如 IOrder），由 <see cref="HashEntity"/> 在运行时实现。
	/// </summary>
	public interface IEntity
	{
	}
}
