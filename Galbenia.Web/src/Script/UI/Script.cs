/*
 * Emits or registers JavaScript for a page, choosing by which property is set: Url wins over Src,
 * and with neither set the tag body is used as inline script. Url names a script resource,
 * registered from the current assembly or, with AssemblyName, resolved through
 * PageTag.ParseActionScriptPath; AfterLoad moves it to the after-load include list. Inline bodies
 * are written as a script element on normal requests and handed to AddScriptBlock on async ones.
 */
using System.Web;

namespace Galbenia.Web.Script.UI {
    /// <summary>
    /// 脚本标签。这是一种直接表示。在代理端等同于 &lt;script type="text/javascript"&gt; ... &lt;/script&gt;
    /// </summary>
    public class Script : LiteralControl {
        private bool afterLoad;
        private string url;
        private string src;
        private string assemblyName;

        /// <summary>
        /// 重写。渲染
        /// </summary>
		protected override void Render(HtmlTextWriter writer) {
            if (!string.IsNullOrEmpty(url)) { //脚本文件地址
                if (string.IsNullOrEmpty(assemblyName)) { //当前程序集资源合并
                    if (afterLoad) {
                        this.Page.RegisterAfterScriptInclude(url);
                    }
                    else {
                        this.Page.RegisterScriptResourceInclude(url);
                    }
                }
				else { //指定的程序集资源合并
				    string acname;
					// Parses "AssemblyName/Url"; on success url is overwritten with the parsed
					// path and acname receives the other part, and on failure a ScriptException
					// naming the assembly is thrown. After-load registration needs a full resource
					// URL resolved through PageInfo, while the normal path registers by acname and
					// path.
					if (PageTag.ParseActionScriptPath(assemblyName + "/" + url, out url, out acname)) {
						if (afterLoad) {
							url = Context.PageInfo.GetAssemblyScriptResourceUrl(acname, url, true);
							this.Page.RegisterAfterScriptInclude(url);
						}
						else {
							this.Page.RegisterScriptResourceInclude(acname, url);
						}
					}
					else {
						throw new ScriptException(string.Format("Script标签AssemblyName={0}属性没有找到匹配的程序集", assemblyName));
					}
				}
            }
            else if (!string.IsNullOrEmpty(src)) {
                this.Page.RegisterScriptInclude(src);
            }
			else { //脚本内容
                string s = GetBodyText(writer.Indenting);
                // Async requests get no script element in the output; the text is passed to the
                // page's script block list instead.
                if (!this.Page.IsAsyncRequest) {
                    writer.WriteBeginScript();
                    writer.Write(s);
                    writer.WriteEndTag();
                }
                else {
                    this.Page.AddScriptBlock(s);
                }
            }
        }

        /// <summary>
        /// 脚本文件地址
        /// </summary>
        public string Url {
            get { return url; }
            set { url = value; }
        }
        /// <summary>
        /// 没有被全局运行环境系统资源化的脚本文件地址
        /// </summary>
        public string Src {
            get { return src; }
            set { src = value; }
        }
		/// <summary>
		/// 合并程序集名
		/// </summary>
		public string AssemblyName {
			get { return assemblyName; }
			set { assemblyName = value; }
		}
        /// <summary>
        /// 加载完成后
        /// </summary>
        public bool AfterLoad {
            get { return afterLoad; }
            set { afterLoad = value; }
        }
    }
}
