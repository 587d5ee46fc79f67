namespace Galbenia.Web.Script
{
    using System.Collections.Generic;
	using System.Reflection;
	using Galbenia.Web.Script;
	using Galbenia.Web.UI.Collection;
	using Galbenia.Web.Handlers;

	/// <summary>
	/// Base for script pages. Also exposes static registration calls that forward to the page,
	/// login, skin and resource registries.
	/// </summary>
	public class Page:Controller
    {
        protected IHashObject pageParams;
		public override void Initialize()
		{
			base.Initialize();
			// The flag is written on every Initialize, true or false, so templates can always read
			// "__gridDataCollection" from Context.
			if (this is IGridDataCollectionDashboard)
			{
				Context["__gridDataCollection"] = true;
			}
			else 
			{
				Context["__gridDataCollection"] = false;
			}
        }

        public override void SetPageParams(IDictionary<string, object> pageParams)
        {
            // The page params come from the JSON reader, which reads an object as a HashObject: that
            // object itself is kept. Any other dictionary is copied into a HashObject.
            IHashObject hashObject = pageParams as IHashObject;
            if (hashObject == null && pageParams != null)
            {
                hashObject = new HashObject();
                foreach (KeyValuePair<string, object> pair in pageParams)
                {
                    hashObject[pair.Key] = pair.Value;
                }
            }
            this.pageParams = hashObject;
        }

		/// <summary>
		/// Static registrations affect every page, not just this instance.
		/// </summary>
		public static void RegisterAssembly(Assembly assembly)
		{
			PageInfo.RegisterPagesAssembly(assembly);
		}

		/// <param name="loginPageUrl">登录页的URL</param>
		/// <param name="sessionVarName">在Session里面存放用户是否登录的变量名</param>
		public static void RegisterLoginPage(string loginPageUrl, string sessionVarName)
		{
			LoginPageInfo.Register(loginPageUrl, sessionVarName);
		}

		/// <param name="sessionVarName">在Session里面存放用户方案的变量名</param>
		public static void RegisterUserSkin(string sessionVarName)
		{
			UserSkinInfo.Register(sessionVarName);
		}

		/// <param name="loginPageUrl">登录页的URL</param>
		/// <param name="sessionVarName">在Session里面存放用户是否登录的变量名</param>
		/// <param name="alternateLogin">备用的登录程序</param>
		public static void RegisterLoginPage(string loginPageUrl, string sessionVarName, IAlternateLogin alternateLogin)
		{
			LoginPageInfo.Register(loginPageUrl, sessionVarName, alternateLogin);
		}

		/// <param name="loginPageUrl">登录页的URL</param>
		/// <param name="sessionVarName">在Session里面存放用户是否登录的变量名</param>
		/// <param name="alternateLogin">备用的登录程序</param>
		/// <param name="businessLogin">业务使用登录数据的程序</param>
		public static void RegisterLoginPage(string loginPageUrl, string sessionVarName, IAlternateLogin alternateLogin, IBusinessLogin businessLogin)
		{
			LoginPageInfo.Register(loginPageUrl, sessionVarName, alternateLogin, businessLogin);
		}

		public static void RegisterResourceType(string extension, string contentType)
		{
			ResourceManager.RegisterResourceType(extension, contentType);
		}

		/// <summary>
		/// 生成一个允许在Web页面上访问.NET程序集嵌入资源的URL。
		/// </summary>
		/// <param name="assemblyName">要访问的程序集的全名。</param>
		/// <param name="path">嵌入资源的完整路径和完整名称，已分隔小数点，例如 Resources.Images.OK.GIF。</param>
		public static string GetWebResourceUrl(string assemblyName, string path)
		{
			// The resource path is appended as given, in dotted form such as
			// Resources.Images.OK.GIF.
			return PageInfo.GetAssemblyWebResourceRootPath(assemblyName, true) + path;
		}
	}
}
