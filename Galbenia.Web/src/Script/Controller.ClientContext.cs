using System;

namespace Galbenia.Web.Script
{
    public partial class Controller
    {
        /// <summary>
        /// 页面上下文的变量（与 <see cref="Context"/> 相同）：页面在 Initialize 中放进去的值供视图
        /// 读取，并随页面送到客户端。
        /// </summary>
        protected ScriptContext CtxBag
        {
            get { return context; }
        }

        /// <summary>
        /// 把一个值加入客户端上下文：页面上下文（<see cref="ScriptContext"/>）自己的变量随页面一起
        /// 序列化到客户端（GspxResolveHandler 的 "variables" 部分），客户端脚本按名称读取。
        /// 页面上下文自己已有同名的值时保留原值。
        /// </summary>
        /// <param name="name">变量名称。</param>
        /// <param name="value">变量的值。</param>
        protected void AddClientContext(string name, object value)
        {
            AddClientContext(name, value, false);
        }

        /// <summary>
        /// 把一个值加入客户端上下文。
        /// </summary>
        /// <param name="name">变量名称。</param>
        /// <param name="value">变量的值。</param>
        /// <param name="replace">上下文中已有同名的值时，是否用新值替换。</param>
        protected void AddClientContext(string name, object value, bool replace)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name");
            }
            if (context == null)
            {
                throw new InvalidOperationException("页面上下文尚未建立，不能加入客户端上下文");
            }
            if (replace || !context.Variables.ContainsKey(name))
            {
                context[name] = value;
            }
        }
    }
}
