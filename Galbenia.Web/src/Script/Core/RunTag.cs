/*
 * Renders another script page inline. DoTag builds a child ScriptContext carrying Params, sets it
 * up for the target path in the RunPagePart stage and runs its controller. It then compiles and
 * runs that script into the same writer, re-parenting each tag it emits to this tag's parent.
 */
using System;
using Galbenia.Web.Script.Core;

namespace Galbenia.Web.Script.Core
{
	/// <summary>
	/// Run脚本块
	/// </summary>
	public class RunTag : Tag
	{
		#region Variables & Properties

		private bool visible = true;
		/// <summary>
		/// 该脚本块是否可见
		/// </summary>
		public bool Visible
		{
			get { return this.visible; }
			set { this.visible = value; }
		}

		private string url;
		/// <summary>
		/// 脚本块相对应用程序的根路径
		/// </summary>
		/// <remarks>
		/// 注意目前路径只支持"~/"开头的形式，请一定不要使用类似"/"或"xxx/"这样的相对路径。
		/// </remarks>
		public string Url
		{
			get { return this.url; }
			set { this.url = value; }
		}

		private object _params;
		/// <summary>
		/// 传递给页面的运行参数
		/// </summary>
		public object Params
		{
			get { return _params; }
			set { _params = value; }
		}

		#endregion

		#region DoTag

		public override void DoTag(HtmlTextWriter writer)
		{
			// A hidden tag emits nothing and skips Url checks.
			if (!this.visible)
			{
				return;
			}

			if (string.IsNullOrEmpty(url))
			{
				throw new MissingAttributeException("Url");
			}
			if (!url.StartsWith("~/"))
			{
				throw new ScriptException("暂时只支持 ~/ 开头的绝对目录");
			}

			ScriptContext newContext = new ScriptContext(context);
			newContext.RunParams = _params;

			// Drops "~/" so "~/part/a.htm" initializes the page as "part/a.htm".
			string path = url.Substring(2);
			newContext.PageInfo.Init(path);
			newContext.InitPageStage(PageStage.RunPagePart);

			System.Web.HttpResponse response = context.Response;
			// A false result ends the response, so the part's script is not run.
			if (!ScriptHandler.InvokeController(newContext, response))
			{
				response.End();
			}

			IScript script = ScriptHandler.CompileScript(newContext);
			((Internal.TagScript)script).Run(newContext, writer, new RunTagInterceptor(this.Parent));
		}

		private class RunTagInterceptor : Internal.IScriptInterceptor
		{
			private ITag parent;
			public RunTagInterceptor(ITag parent)
			{
				this.parent = parent;
			}

			#region IScriptInterceptor Members

			public void DoTag(HtmlTextWriter writer, ITag tag)
			{
				// Included tags take the RunTag's parent as their own, as though written in its
				// place.
				tag.Parent = this.parent;
				tag.DoTag(writer);
			}

			#endregion
		}

		#endregion
	}
}
