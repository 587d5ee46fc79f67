/*
 * An attribute holding one flag, ServerResolve, which the constructor sets to true; a named
 * argument can set it to false.
 */
using System;

namespace Galbenia.Web.Script
{	
	/// <remarks>只能标记在MemberAccess表达式中</remarks>
	public class ResolveAttribute : Attribute
	{
		bool serverResolve;
		
		public ResolveAttribute()
		{
			this.ServerResolve = true;
		}
		/// <summary>在服务器端标记解析器,如果是true则强制在服务端替换,否则在客户端解析</summary>
		/// <value>The server resolve.</value>
		public bool ServerResolve
		{
			get { return serverResolve; }
			set { serverResolve = value; }
		}	
	}
}
