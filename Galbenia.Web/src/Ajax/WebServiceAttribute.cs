/*
 * Marks a class or interface as usable as a web service interface, and carries one flag,
 * EnableSession, which stays false unless the one-argument constructor or the property sets it.
 */
using System;

namespace Galbenia.Web.Ajax
{
    /// <summary>
    /// 表明此类或接口可作为Web服务接口
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface)]
    public sealed class WebServiceAttribute : Attribute
    {
        /// <summary>
        /// ctor
        /// </summary>
        public WebServiceAttribute()
        { }

        /// <summary>
        ///ctor
        /// </summary>
        /// <param name="enableSession"></param>
        public WebServiceAttribute(bool enableSession)
            : this()
        {
            // The bool constructor first chains to the parameterless one and then stores its
            // argument through the property.
            EnableSession = enableSession;
        }

        /// <summary>
        /// 是否启用Session
        /// </summary>
        public bool EnableSession
        {
            get { return enableSession; }
            set { enableSession = value; }
        }

        private bool enableSession;
    }
}
