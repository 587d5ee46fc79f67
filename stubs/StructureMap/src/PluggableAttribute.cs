// Stands in for StructureMap 2.x's [Pluggable] attribute, which StructureMap 3+ no longer has.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace StructureMap
{
    /// <summary>
    /// Names a concrete class as an instance of the interfaces it implements; ObjectFactory
    /// hands it out under ConcreteKey.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public class PluggableAttribute : Attribute
    {
        public PluggableAttribute(string concreteKey)
        {
            ConcreteKey = concreteKey;
        }

        /// <summary>
        /// 实例名称
        /// </summary>
        public string ConcreteKey { get; private set; }

        /// <summary>
        /// The concrete classes of the loaded assemblies that carry this attribute and can be used
        /// as pluginType (an open generic class is closed over the plugin type's arguments), with
        /// their keys.
        /// </summary>
        internal static IEnumerable<KeyValuePair<Type, string>> FindPluggedTypes(Type pluginType)
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly.IsDynamic)
                {
                    continue;
                }
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types;
                }
                foreach (Type type in types)
                {
                    if (type == null || !type.IsClass || type.IsAbstract)
                    {
                        continue;
                    }
                    PluggableAttribute att = (PluggableAttribute)GetCustomAttribute(type, typeof(PluggableAttribute), false);
                    if (att == null)
                    {
                        continue;
                    }
                    Type concrete = CloseOver(type, pluginType);
                    if (concrete != null && pluginType.IsAssignableFrom(concrete))
                    {
                        yield return new KeyValuePair<Type, string>(concrete, att.ConcreteKey);
                    }
                }
            }
        }

        private static Type CloseOver(Type type, Type pluginType)
        {
            if (!type.IsGenericTypeDefinition)
            {
                return type;
            }
            if (!pluginType.IsGenericType || type.GetGenericArguments().Length != pluginType.GetGenericArguments().Length)
            {
                return null;
            }
            try
            {
                return type.MakeGenericType(pluginType.GetGenericArguments());
            }
            catch (ArgumentException)
            {
                // the arguments break the class's constraints
                return null;
            }
        }
    }
}
