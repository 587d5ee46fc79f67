/*
 * An assembly-level attribute that holds a type to be instantiated and told to Register. The
 * constructor rejects null and any type that does not implement IAssemblyRegistration, so the cast
 * in Register cannot fail.
 */
namespace Galbenia.Web.Handlers
{
	using System;
	using Galbenia.Web.Script;

	/// <summary>
	/// 程序集特性：资源处理器第一次加载程序集时，创建 RegistrationType（实现 IAssemblyRegistration）并调用其 Register。
	/// </summary>
	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = false)]
	public sealed class AssemblyRegistrationAttribute : Attribute
	{
		private readonly Type registrationType;

		public AssemblyRegistrationAttribute(Type registrationType)
		{
			if (registrationType == null)
				throw new ArgumentNullException("registrationType");
			if (!typeof(IAssemblyRegistration).IsAssignableFrom(registrationType))
				throw new ArgumentException(string.Format("{0} 没有实现 IAssemblyRegistration", registrationType.FullName), "registrationType");
			this.registrationType = registrationType;
		}

		public Type RegistrationType
		{
			get { return registrationType; }
		}

		/// <summary>
		/// Activator needs a public parameterless constructor on the type. Each call creates a new
		/// instance, so calling this twice registers twice.
		/// </summary>
		internal void Register()
		{
			((IAssemblyRegistration)Activator.CreateInstance(registrationType)).Register();
		}
	}
}
