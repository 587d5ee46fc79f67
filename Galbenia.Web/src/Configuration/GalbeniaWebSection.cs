/*
 * Binds the "galbenia.web" configuration section to typed elements for the resource handler,
 * pages, assemblies, path map and panel styles. Each element is registered as a static
 * ConfigurationProperty in one shared collection, and the Properties override hands that
 * collection to the configuration system. The nested static ApplicationSettings class reads the
 * section once, in its static constructor, through WebConfigurationManager. It copies chosen
 * values into static fields, fills blank skin and encoding names with defaults, builds lookup
 * tables from the assembly and path entries, and splits the CSS setting into a list. Callers then
 * read those cached values through read-only static properties for the lifetime of the AppDomain.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Web.Configuration;

namespace Galbenia.Web.Configuration
{
    /// <summary>
    /// Defines a control library section within the configuration file
    /// </summary>
    public sealed class GalbeniaWebSection : ConfigurationSection
    {
        /// <summary>
        /// Each property object is static and shared, so every section instance stores and reads
        /// its values under the same key and type.
        /// </summary>
        private static readonly ConfigurationProperty _propResourceHandler = new ConfigurationProperty(
            "resourceHandler", typeof(ResourceHandlerSection), null);
        private static readonly ConfigurationProperty _propPages = new ConfigurationProperty(
            "pages", typeof(Pages), null);
        private static readonly ConfigurationProperty _propAssemblies = new ConfigurationProperty(
            "assemblies", typeof(AssemblyCollection), null, ConfigurationPropertyOptions.IsDefaultCollection);
        private static readonly ConfigurationProperty _propPathMap = new ConfigurationProperty(
            "pathMap", typeof(PathCollection), null, ConfigurationPropertyOptions.IsDefaultCollection);
        private static readonly ConfigurationProperty _propPanelStyles = new ConfigurationProperty(
            "panelStyles", typeof(PanelStyleCollection), null, ConfigurationPropertyOptions.IsDefaultCollection);
        /// <summary>
        /// Static initializers run in text order, so this must stay below the five property fields;
        /// placed above them, the collection would be built from null references.
        /// </summary>
        private static ConfigurationPropertyCollection _properties = BuildProperties();

        private static System.Configuration.ConfigurationPropertyCollection BuildProperties()
        {
            return new System.Configuration.ConfigurationPropertyCollection {
                _propResourceHandler,
                _propPages,
                _propAssemblies,
                _propPathMap,
                _propPanelStyles
            };
        }

        /// <summary>
        /// Returning this prebuilt collection makes the configuration system read and write values
        /// through these five property objects.
        /// </summary>
        protected override ConfigurationPropertyCollection Properties
        {
            get { return _properties; }
        }

        /// <summary>
        /// Each accessor looks up its value by property object through the base indexer and casts
        /// it to the declared element type.
        /// </summary>
        [ConfigurationProperty("resourceHandler")]
        public ResourceHandlerSection ResourceHandler
        {
            get { return (ResourceHandlerSection)this[_propResourceHandler]; }
        }

        [ConfigurationProperty("pages")]
        public Pages Pages
        {
            get { return (Pages)this[_propPages]; }
        }

        [ConfigurationProperty("assemblies")]
        public AssemblyCollection Assemblies
        {
            get { return (AssemblyCollection)this[_propAssemblies]; }
        }

        [ConfigurationProperty("pathMap")]
        public PathCollection PathMap
        {
            get { return (PathCollection)this[_propPathMap]; }
        }

        [ConfigurationProperty("_propPanelStyles")]
        public PanelStyleCollection PanelStyles
        {
            get { return (PanelStyleCollection)this[_propPanelStyles]; }
        }

        /// <summary>
        /// Holds the section's values in static fields filled once by the static constructor, so
        /// later reads never go back to the configuration file.
        /// </summary>
        public static class ApplicationSettings
        {
            static string pagesAssembly = null;
            static Hashtable assemblyResourcePaths = null;
            static Hashtable pathMap = null;
            /// <summary>
            /// These are the values used when no section exists: compression on, debug scripts and
            /// the web-unit flag off, and both skin names null.
            /// </summary>
            static bool enableCompression = true;
            static bool enableDebugJs = false;
            static bool webUnit = false;
            static IList<string> additionalCssList = null;
            static string defaultSkinName;
            /// <summary>
            /// This default covers a missing section, and the same value is put back below when the
            /// configured name is blank.
            /// </summary>
            static string defaultEncodingName = "gb2312";
            static string defaultV5SkinName;
            /// <summary>
            /// Runs once per AppDomain before the first use of any member; if reading the section
            /// throws, the type cannot be initialized and every later access fails as well.
            /// </summary>
            static ApplicationSettings()
            {
                GalbeniaWebSection section = Section;
                // With no galbenia.web section, every setting keeps its field default, and PathMap,
                // AssemblyResourcePaths and AdditionalCssList stay null.
                if (section != null)
                {
                    enableDebugJs = section.Pages.EnableDebugJs;
                    webUnit = section.Pages.WebUnit;
                    pagesAssembly = section.Pages.Assembly;
                    defaultSkinName = section.Pages.DefaultSkinName;
                    // Null or empty names fall back to fixed defaults here and in the two checks
                    // below, so these three settings are never blank once a section exists.
                    if (string.IsNullOrEmpty(defaultSkinName))
                    {
                        defaultSkinName = "liquidSky"; //备注： 默认皮肤
                    }
                    defaultEncodingName = section.Pages.DefaultEncodingName;
                    if (string.IsNullOrEmpty(defaultEncodingName))
                    {
                        defaultEncodingName = "gb2312";
                    }
                    defaultV5SkinName = section.Pages.DefaultV5SkinName;
                    if (string.IsNullOrEmpty(defaultV5SkinName))
                    {
                        defaultV5SkinName = "DarkGreen";
                    }
                    // The table is created only on the first entry, so it stays null when the
                    // assemblies collection is empty; a repeated assembly name keeps the last
                    // resource path.
                    foreach (AssemblyInfo info in section.Assemblies)
                    {
                        if (assemblyResourcePaths == null)
                        {
                            assemblyResourcePaths = new Hashtable();
                        }
                        assemblyResourcePaths[info.Assembly] = info.ResourcePath;
                    }
                    enableCompression = section.ResourceHandler.EnableCompression;
                    // Unlike the assembly table, this one is created whenever a section exists,
                    // even when the path collection has no entries.
                    pathMap = new Hashtable();
                    foreach (PathInfo info in section.PathMap)
                    {
                        string path = info.Name;
                        string assemblyName = info.Assembly;
                        // Entries without an assembly are skipped. One leading slash is removed,
                        // so "/Reports" and "Reports" share a key while "//Reports" becomes
                        // "/Reports"; keys compare case-sensitively and a later duplicate wins.
                        if (!string.IsNullOrEmpty(assemblyName))
                        {
                            if (path.StartsWith("/"))
                            {
                                path = path.Substring(1);
                            }
                            pathMap[path] = assemblyName;
                        }
                    }
                    // Written after the loop, so this entry replaces any configured "_Sys" or
                    // "/_Sys" path.
                    pathMap["_Sys"] = "Galbenia.Web";

                    string css = section.Pages.Css;
                    if (!string.IsNullOrEmpty(css))
                    {
                        // Only the whole string is trimmed: " a.css, b.css " yields "a.css" and "
                        // b.css". Empty pieces from doubled or trailing commas are dropped, but
                        // whitespace-only pieces are kept; the list stays null when nothing
                        // survives.
                        string[] parts = css.Trim().Split(',');
                        foreach (var part in parts)
                        {
                            if (!string.IsNullOrEmpty(part))
                            {
                                if (additionalCssList == null)
                                {
                                    additionalCssList = new List<string>();
                                }
                                additionalCssList.Add(part);
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Reads the section afresh on each call; it gives null when no galbenia.web section is
            /// declared, and the cast throws if that name maps to another section type.
            /// </summary>
            internal static GalbeniaWebSection Section
            {
                get { return (GalbeniaWebSection)System.Web.Configuration.WebConfigurationManager.GetSection("galbenia.web"); }
            }

            public static bool EnableCompression
            {
                get { return enableCompression; }
            }

            public static bool EnableDebugJs
            {
                get { return enableDebugJs; }
            }

            public static bool IsWebUnitAssembly
            {
                get { return webUnit; }
            }

            public static string PagesAssembly
            {
                get { return pagesAssembly; }
            }

            public static string DefaultSkinName
            {
                get { return defaultSkinName; }
            }

            public static string DefaultEncodingName
            {
                get { return defaultEncodingName; }
            }

            public static string DefaultV5SkinName
            {
                get { return defaultV5SkinName; }
            }

            /// <summary>
            /// Null when the section is missing or lists no assemblies; callers get the shared
            /// table itself, so any change they make is seen by every caller.
            /// </summary>
            public static Hashtable AssemblyResourcePaths
            {
                get { return assemblyResourcePaths; }
            }

            /// <summary>
            /// Null only without a section; otherwise it holds at least the "_Sys" entry.
            /// </summary>
            public static Hashtable PathMap
            {
                get { return pathMap; }
            }

            /// <summary>
            /// Null unless the css setting has at least one non-empty piece.
            /// </summary>
            public static IList<string> AdditionalCssList
            {
                get { return additionalCssList; }
            }
        }
    }
}
