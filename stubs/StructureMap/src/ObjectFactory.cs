// Stands in for StructureMap 2.x's static ObjectFactory, which StructureMap 3+ no longer has.
// One shared container of the served StructureMap 4.x does the work.
using System;
using System.Collections.Generic;
using System.Linq;

namespace StructureMap
{
    /// <summary>
    /// The application-wide container. Classes marked [Pluggable("Key")] are taken into the
    /// container the first time their interface is asked for, named by their key, as the 2.x
    /// scanner did when it met the attribute.
    /// </summary>
    public static class ObjectFactory
    {
        private static readonly object sync = new object();
        private static readonly HashSet<Type> pluggedTypes = new HashSet<Type>();
        private static IContainer container = new Container();

        /// <summary>
        /// 全局容器
        /// </summary>
        public static IContainer Container
        {
            get { return container; }
        }

        /// <summary>
        /// 取得默认实例
        /// </summary>
        public static T GetInstance<T>()
        {
            AddPluggables(typeof(T));
            return container.GetInstance<T>();
        }

        /// <summary>
        /// 按名称取得实例
        /// </summary>
        public static T GetNamedInstance<T>(string instanceKey)
        {
            AddPluggables(typeof(T));
            return container.GetInstance<T>(instanceKey);
        }

        /// <summary>
        /// Registers, once per plugin type, every loaded class carrying [Pluggable] that can be
        /// cast to it, under the attribute's key. Keys the container already has are left alone.
        /// </summary>
        private static void AddPluggables(Type pluginType)
        {
            if (!pluginType.IsInterface && !pluginType.IsAbstract)
            {
                return;
            }
            lock (sync)
            {
                if (!pluggedTypes.Add(pluginType))
                {
                    return;
                }
                foreach (KeyValuePair<Type, string> plug in PluggableAttribute.FindPluggedTypes(pluginType))
                {
                    Type concreteType = plug.Key;
                    string key = plug.Value;
                    if (container.Model.For(pluginType).Instances.Any(i => i.Name == key))
                    {
                        continue;
                    }
                    container.Configure(x => x.For(pluginType).Add(concreteType).Named(key));
                }
            }
        }
    }
}
