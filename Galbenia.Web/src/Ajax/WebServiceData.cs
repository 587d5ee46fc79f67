/*
 * Turns a service path such as "D9/D9.Bill.SaleBill.ajax" into a loaded type and a
 * case-insensitive table of that type's public [WebMethod] methods, built once per path.
 * GetWebServiceData is the entry point: under a lock on the static cache it calls ResolveType and
 * then the constructor. ResolveType strips "~/" and the extension, splits the assembly from the
 * type name at the first slash, and finds the assembly through FindAssembly. The constructor reads
 * the type-level session and login flags and wraps each method. Callers then look methods up with
 * GetMethodData and share one Serializer for all of the service's calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Galbenia.Web.Script;

namespace Galbenia.Web.Ajax
{
    /// <summary>
    /// 一个 Web 服务类型（控制器）的方法信息。路径形如 "程序集名/类型全名.ajax"，
    /// 例如 "D9/D9.Bill.SaleBill.ajax"；类型中标有 [WebMethod] 的公共方法可被客户端调用。
    /// 每个路径只解析一次。
    /// </summary>
    internal class WebServiceData
    {
        /// <summary>
        /// Keys ignore case, so "d9/d9.bill.salebill.ajax" reuses the "D9/D9.Bill.SaleBill.ajax"
        /// entry, but "~/D9/D9.Bill.SaleBill.ajax" resolves to the same type and still gets an
        /// entry of its own.
        /// </summary>
        private static readonly Dictionary<string, WebServiceData> cache = new Dictionary<string, WebServiceData>(StringComparer.OrdinalIgnoreCase);

        private readonly WebServiceTypeData typeData;
        /// <summary>
        /// Method names ignore case, so two [WebMethod] methods differing only in case, or
        /// overloads declared on one type, collide and make the constructor throw.
        /// </summary>
        private readonly Dictionary<string, WebServiceMethodData> methods = new Dictionary<string, WebServiceMethodData>(StringComparer.OrdinalIgnoreCase);
        private readonly bool requiresSession;
        private readonly bool needLogin;
        /// <summary>
        /// One serializer per service; each WebServiceMethodData converts its raw parameters
        /// through owner.Serializer.
        /// </summary>
        private readonly JavaScriptSerializer serializer = JavaScriptSerializer.CreateInstance();

        internal WebServiceData(Type type)
        {
            typeData = new WebServiceTypeData(type.Name, type.Namespace, type);
            // inherit is true, so an attribute on a base type also counts; with no attribute,
            // session is not required.
            WebServiceAttribute service = (WebServiceAttribute)Attribute.GetCustomAttribute(type, typeof(WebServiceAttribute), true);
            requiresSession = service != null && service.EnableSession;
            needLogin = type.IsDefined(typeof(NeedLoginAttribute), true);
            // Without FlattenHierarchy, inherited public static methods are not returned, so only
            // the statics declared on this type are considered.
            foreach (MethodInfo method in type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static))
            {
                WebMethodAttribute attribute = (WebMethodAttribute)Attribute.GetCustomAttribute(method, typeof(WebMethodAttribute), true);
                if (attribute == null)
                    continue;
                // A page's method that hides (new) an inherited one of the same name stands for it.
                WebServiceMethodData known;
                // GetMethods gives no fixed order. Suppose base B and derived D both declare Save.
                // If D's comes first, B's is skipped here. If B's comes first, the next check
                // passes because D derives from B, and D's overwrites it. Either way, D's method
                // is the one kept.
                if (methods.TryGetValue(method.Name, out known) && known.MethodInfo.DeclaringType.IsSubclassOf(method.DeclaringType))
                    continue;
                // known is null when the name is new; a same-named method whose type is not
                // derived from the known one's is a conflict.
                if (known != null && !method.DeclaringType.IsSubclassOf(known.MethodInfo.DeclaringType))
                    throw new InvalidOperationException(string.Format("{0} 中有多个名为 {1} 的 WebMethod", type.FullName, method.Name));
                methods[method.Name] = new WebServiceMethodData(this, method, attribute);
            }
        }

        /// <summary>
        /// The data for path; throws when the path names no loaded type.
        /// </summary>
        internal static WebServiceData GetWebServiceData(string path)
        {
            // The lock stops concurrent first requests from building twice or corrupting the
            // dictionary. A constructor or ResolveType that throws adds no entry, so each later
            // request tries again and throws again.
            lock (cache)
            {
                WebServiceData data;
                if (!cache.TryGetValue(path, out data))
                {
                    data = new WebServiceData(ResolveType(path));
                    cache.Add(path, data);
                }
                return data;
            }
        }

        /// <summary>
        /// "D9/D9.Bill.SaleBill.ajax" gives type "D9.Bill.SaleBill" of assembly "D9"; a path
        /// without "/" looks in the pages assembly.
        /// </summary>
        internal static Type ResolveType(string path)
        {
            // An empty path also throws ArgumentNullException.
            if (string.IsNullOrEmpty(path))
                throw new ArgumentNullException("path");
            string p = path;
            if (p.StartsWith("~/", StringComparison.Ordinal))
                p = p.Substring(2);
            // The part after the last dot is removed, whatever it is: "D9/D9.Bill.SaleBill.ajax"
            // becomes "D9/D9.Bill.SaleBill".
            string ext = Path.GetExtension(p);
            if (!string.IsNullOrEmpty(ext))
                p = p.Substring(0, p.Length - ext.Length);
            // For "D9/D9.Bill.SaleBill" this gives assembly "D9" and type "D9.Bill.SaleBill". A
            // slash at index 0 is not a split, so "/X" is taken as a type name in the root
            // assembly. "A/B/C" gives assembly "A" and type "B/C".
            int slash = p.IndexOf('/');
            string assemblyName = slash > 0 ? p.Substring(0, slash) : PageInfo.RootAssemblyName;
            string typeName = slash > 0 ? p.Substring(slash + 1) : p;
            Assembly assembly = FindAssembly(assemblyName);
            // Type lookup ignores case and returns null instead of throwing; both a missing
            // assembly and a missing type end in the exception below.
            Type type = assembly != null ? assembly.GetType(typeName, false, true) : null;
            if (type == null)
                throw new InvalidOperationException(string.Format("找不到 Web 服务“{0}”的类型 {1}（程序集 {2}）", path, typeName, assemblyName));
            return type;
        }

        /// <summary>
        /// Checks assemblies already loaded first, by simple name and ignoring case, and then tries
        /// Assembly.Load. Only FileNotFoundException becomes null; other load failures propagate.
        /// An empty name, such as an empty root assembly name, gives null.
        /// </summary>
        private static Assembly FindAssembly(string assemblyName)
        {
            if (string.IsNullOrEmpty(assemblyName))
                return null;
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (string.Equals(assembly.GetName().Name, assemblyName, StringComparison.OrdinalIgnoreCase))
                    return assembly;
            }
            try
            {
                return Assembly.Load(assemblyName);
            }
            catch (FileNotFoundException)
            {
                return null;
            }
        }

        internal WebServiceTypeData TypeData
        {
            get { return typeData; }
        }

        internal JavaScriptSerializer Serializer
        {
            get { return serializer; }
        }

        /// <summary>
        /// [WebService(EnableSession = true)] on the type.
        /// </summary>
        internal bool RequiresSession
        {
            get { return requiresSession; }
        }

        /// <summary>
        /// [NeedLogin] on the type (or a base type).
        /// </summary>
        internal bool NeedLogin
        {
            get { return needLogin; }
        }

        /// <summary>
        /// A live view of the dictionary, which nothing changes after construction.
        /// </summary>
        internal ICollection<WebServiceMethodData> MethodDatas
        {
            get { return methods.Values; }
        }

        /// <summary>
        /// The lookup ignores case; an unknown name throws ArgumentException instead of returning
        /// null.
        /// </summary>
        internal WebServiceMethodData GetMethodData(string methodName)
        {
            WebServiceMethodData method;
            if (!methods.TryGetValue(methodName, out method))
                throw new ArgumentException(string.Format("Web 服务 {0} 中没有方法“{1}”", typeData.Type.FullName, methodName));
            return method;
        }
    }
}
