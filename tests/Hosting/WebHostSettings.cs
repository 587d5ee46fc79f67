using System;
using System.Configuration;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Web;

namespace D9.Tests.Hosting
{
    /// <summary>
    /// Outside a site, Mono's System.Web replaces the configuration system on first use with one that
    /// reads the settings of the running program, not of the test assembly. Before any test runs, this
    /// lets System.Web start and then puts the test assembly's settings (tests/App.config) back.
    /// </summary>
    internal static class WebHostSettings
    {
        [ModuleInitializer]
        internal static void Initialize()
        {
            FieldInfo field = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.Static | BindingFlags.NonPublic);
            var unused = ConfigurationManager.AppSettings.Count;
            object client = field?.GetValue(null);
            HttpRuntime.Cache.Remove(typeof(WebHostSettings).FullName);
            if (client != null)
            {
                field.SetValue(null, client);
            }
        }
    }
}

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method, Inherited = false)]
    internal sealed class ModuleInitializerAttribute : Attribute
    {
    }
}
