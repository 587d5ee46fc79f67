/*
 * Central entry point of the Gsp platform. Its static constructor registers the four built-in tag
 * libraries under their namespace names and preloads two assemblies. Its methods look up a
 * registered tag library and record path-name-to-assembly mappings in the application settings.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.SessionState;
using Galbenia.Web.Handlers;
using Galbenia.Web.Configuration;
using System.Collections;
using Galbenia.Common;
using Galbenia.Web.Script.Core;
using Galbenia.Web.Common;
using Galbenia.Web.Script.Content;
using Galbenia.Web.Script.Doc;

namespace Galbenia.Web.Script {
    /// <summary>
    /// Gsp 运行平台
    /// </summary>
    public static class Platform {
        /// <summary>
        /// Runs once per application domain, before any Platform member is first used, so the
        /// libraries are registered before GetTagLibrary or RegisterPathMap can run.
        /// </summary>
        static Platform() {
            //注册核心库
            TagLibrary.Register("Galbenia.Core", new CoreTagLibrary());
            TagLibrary.Register("Galbenia.UI", new UI.UITagLibrary());
            TagLibrary.Register("Galbenia.Content", new ContentTagLibrary());
            TagLibrary.Register("Galbenia.Doc", new DocTagLibrary());
            // 预加载重要的libraries
            ResourceHandler.PreloadAssembly("Galbenia.V5");//重要程序集
            ResourceHandler.PreloadAssembly("Galbenia.Web.Framework");
        }

        /// <summary>
        /// 初始化 Gsp 平台环境
        /// </summary>
        /// <remarks>
        /// 调用 <see cref="Platform"/> 类的任一静态方法或属性时均会自动进行初始化，不必显式调用此方法。
        /// <para>
        /// 此方法理论上可以调用多次，但可能会影响性能。
        /// </para>
        /// </remarks>
        public static void Init() {
            // 单纯为了触发静态构造函数
        }
        /// <summary>
        /// 获取已注册的 <see cref="TagLibrary"/> 或它的派生类
        /// </summary>
        /// <param name="namespaceURI">标签库的 XML 命名空间</param>
        /// <returns>一个 <see cref="TagLibrary"/> 或它的派生类</returns>
        /// <exception cref="System.InvalidOperationException">找不到标签库</exception>
        public static TagLibrary GetTagLibrary(string namespaceURI) {
            // The underlying lookup returns null for an unknown namespace; this wrapper turns that
            // into an exception.
            TagLibrary lib = TagLibrary.GetTagLibrary(namespaceURI);
            if (lib == null) {
                throw new InvalidOperationException("找不到标签库 " + namespaceURI);
            }
            return lib;
        }
        /// <summary>
        /// 注册资源定位映射
        /// </summary>
        /// <param name="pathName">以冒号起头的资源路径名称，如：:Core</param>
        /// <param name="assemblyName">资源所在的程序集名称</param>
        public static void RegisterPathMap(String pathName, String assemblyName) {
            if (String.IsNullOrEmpty(pathName)) {
                throw new ArgumentNullException("pathName");
            }
            if (String.IsNullOrEmpty(assemblyName)) {
                throw new ArgumentNullException("assemblyName");
            }
            // The map comes from the application-wide settings, so an added entry is seen by any
            // other code that reads PathMap.
            Hashtable map = GalbeniaWebSection.ApplicationSettings.PathMap;
            // A name can be registered only once. A second call throws and reports the existing
            // mapping, even when it names the same assembly. Example: registering :Core a second
            // time fails with the first assembly name in the message.
            if (map.ContainsKey(pathName)) {
                throw new InvalidOperationException(String.Format("{0} 已经注册为 {1}", pathName, map[pathName]));
            }
            map[pathName] = assemblyName;
        }
    }
}
