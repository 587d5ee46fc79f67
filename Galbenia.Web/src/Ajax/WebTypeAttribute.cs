using System;

namespace Galbenia.Web.Ajax
{
    /// <summary>
    /// 表明此类、接口或枚举可以作为Web类型
    /// </summary>
    [AttributeUsage(AttributeTargets.Enum | AttributeTargets.Class | AttributeTargets.Interface)]
    public sealed class WebTypeAttribute : Attribute
    {
        /// <summary>
        /// ctor
        /// </summary>
        public WebTypeAttribute()
        { }
    }
}
