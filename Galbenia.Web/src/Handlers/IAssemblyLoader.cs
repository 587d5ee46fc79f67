namespace Galbenia.Web.Handlers
{
	using System.Reflection;

	/// <summary>
	/// 按名称加载资源所在的程序集；设置后代替 Assembly.Load。
	/// </summary>
	internal interface IAssemblyLoader
	{
		Assembly Load(string assemblyName);
	}
}
