/*
 * Loads resources embedded in assemblies. A path such as "Galbenia.Web/Script/a.js" is split at
 * its first slash: the part before the slash names the assembly to load, and the whole path, with
 * each slash turned into a dot, is the manifest resource name. The string overload reports every
 * failure as MissingManifestResourceException carrying the path. The text overloads read the
 * stream to its end and then dispose it.
 */
using System;
using System.Reflection;
using System.Resources;
using System.IO;

namespace Galbenia.Web.Common
{
    public static class ResourceUtils
    {
        public static Stream LoadResourceStream(Assembly assembly, string resourcePath)
        {
            // Example: "Galbenia.Web/Script/a.js" becomes "Galbenia.Web.Script.a.js", so the
            // assembly name stays as the first part of the resource name.
            // GetManifestResourceStream returns null when no resource has that name.
            string resourceName = resourcePath.Replace("/", ".");
            return assembly.GetManifestResourceStream(resourceName);
        }

        public static Stream LoadResourceStream(string resourcePath)
        {
            string tip = string.Format("资源“{0}”不存在", resourcePath);
            string assemblyName = null;

            int index = resourcePath.IndexOf('/');
            // An index of 0 (leading slash) or -1 (no slash) leaves no assembly name, so both
            // cases throw.
            if (index > 0)
            {
                assemblyName = resourcePath.Substring(0, index);
            }
            else
            {
                throw new MissingManifestResourceException(tip);
            }

            Assembly assembly;
            try
            {
                assembly = Assembly.Load(assemblyName);
            }
            catch (Exception ex)
            {
                // The load failure is kept as the inner exception, so callers see a single
                // exception type.
                throw new MissingManifestResourceException(tip, ex);
            }

            Stream stream = LoadResourceStream(assembly, resourcePath);
            if (stream == null)
            {
                throw new MissingManifestResourceException(tip);
            }

            return stream;
        }

        public static string LoadResourceText(Url url)
        {
            // Only the LocalPath of the Url is used as the resource path.
            return LoadResourceText(url.LocalPath);
        }

        public static string LoadResourceText(string resourcePath)
        {
            Stream stream = LoadResourceStream(resourcePath);
            using (stream)
            {
                // StreamReader without an explicit encoding reads as UTF-8 and detects a byte
                // order mark.
                return new StreamReader(stream).ReadToEnd();
            }
        }
    }
}
