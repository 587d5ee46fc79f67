using System;

namespace Galbenia.Web.Script {
	/// <summary>
    /// Script router 代理
	/// </summary>
    public delegate String ScriptRouter(string scriptPath);
}
