using System;
using Galbenia.Common;

namespace Galbenia.Web.Ajax
{
///
    /// 标记网页服务方法是可以供客户端调用的
    /// </summary>
	[AttributeUsage(AttributeTargets.Method)]
	public sealed class WebMethodAttribute : Attribute
	{
		private bool enableSession;
		private bool needLogin;
		private bool readOnlySession;

		/// <summary>
		/// Defaults are login required and session disabled. The read-only session flag is taken
		/// from Script.Settings.DefaultReadonlySession each time an instance is created.
		/// </summary>
		public WebMethodAttribute()
		{
			this.needLogin = true;
			this.readOnlySession = Script.Settings.DefaultReadonlySession;
		}

///
    /// 构造函数
    /// </summary>
        /// <param name="enableSession">是否启用 Session</param>
		public WebMethodAttribute(bool enableSession) : this()
		{
			// Chains to the parameterless constructor first, so only EnableSession differs from
			// the defaults.
			EnableSession = enableSession;
		}

		/// <summary>
		/// 是否启用 Session
		/// </summary>
		public bool EnableSession
		{
			get { return enableSession; }
			set { enableSession = value; }
		}

		/// <summary>
		/// 是否启用只读 Session
		/// </summary>
		public bool ReadOnlySession
		{
			get { return readOnlySession; }
			set { readOnlySession = value; }
		}

		/// <summary>
		/// 当前方法是否需要登录
		/// </summary>
		/// <remarks>
		/// 默认需要登录才能使用
		/// </remarks>
		public bool NeedLogin
		{
			get { return needLogin; }
			set { needLogin = value; }
		}
	}
  /// <summary>
    /// 请求同步调用代理。
    /// </summary>
  [AttributeUsage(AttributeTargets.Method)]
  public sealed class NeedSyncProxyAttribute : Attribute
  {
    /// <summary>
    /// 请求同步调用代理的构造函数。
    /// </summary>
    public NeedSyncProxyAttribute()
    {
    }
  }
}
