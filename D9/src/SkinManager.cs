/*
 * Registers UI themes from skin assemblies and serves embedded resources. GetSkins builds a map
 * from assembly name to skin entries once, starting with built-in defaults and merging entries
 * from Skin.xml. RegisterTheme walks that map, loads each assembly found beside the main assembly
 * through a shared path-keyed cache, and registers its skins with ThemeManager. OperateStyle
 * routes CSS url references through R.axd with a version number derived from the assembly time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Reflection;
using System.Xml;
using Galbenia.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Common;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;
using System.Web;
using System.Linq;
using D9.ApiUtils.Utils;

namespace D9
{
    public class SkinManager
    {
        /// <summary>
        /// Maps a full DLL path to its loaded Assembly; reads go through the synchronized wrapper,
        /// and loads that store entries take a lock on the table itself.
        /// </summary>
        static readonly Hashtable assemblyCache = Hashtable.Synchronized(new Hashtable());
        /// <summary>
        /// Maps an assembly name to its skin list; it is replaced and filled only inside GetSkins
        /// while xmlLockObj is held.
        /// </summary>
        private static IDictionary<string, List<SkinModel>> SkinItems = new Dictionary<string, List<SkinModel>>();
        static readonly object xmlLockObj = new object();
        private static volatile bool skinItemsLoaded;

        /// <summary>
        /// 新皮肤mb
        /// </summary>
        public static void RegisterTheme()
        {
            Page.RegisterUserSkin(BLL.SessionManager.UserSkinKey);

            foreach (var item in GetSkins())
            {
                // Each map key names a DLL expected in the same directory as the assembly
                // containing Main; keys with no such file are skipped after the debug log.
                string fileName = Path.Combine(Path.GetDirectoryName(new Uri(typeof(Main).Assembly.GetName().CodeBase).LocalPath), item.Key + ".dll");
                ApiLogs.Debug("Skin:" + fileName);


                if (File.Exists(fileName))
                {
                    var asb = GetAssembly(fileName);
                    foreach (var skinItem in item.Value)
                    {
                        ThemeManager.RegisterTheme(skinItem.Key, asb, skinItem.SkinPath);
                    }
                }
            }
        }

        internal static IDictionary<string, List<SkinModel>> GetSkins()
        {
            // The list counts as loaded only once it is fully built. The flag is checked again
            // inside the lock so only one thread builds the list.
            if (!skinItemsLoaded)
            {
                lock (xmlLockObj)
                {
                    if (!skinItemsLoaded)
                    {
                        //加载程序默认设置
                        SkinItems = new Dictionary<string, List<SkinModel>>();
                        // Defaults go under D9.Skin before LoadXML runs, so XML entries for
                        // D9.Skin merge into this list, and any entry reusing a key such as
                        // D9Index is dropped.
                        var items = new List<SkinModel>();
                        items.Add(new SkinModel() { Key = "D9Index", Name = "默认皮肤", SkinPath = "default/" });
                        items.Add(new SkinModel() { Key = "D9_red", Name = "D9_red", SkinPath = "default1/" });
                        items.Add(new SkinModel() { Key = "D9_UserSet", Name = "用户定义皮肤", SkinPath = "userdefault/" });
                        SkinItems.Add("D9.Skin", items);
                        //加载xml设置
                        LoadXML();
                        // The flag is set only after LoadXML returns, so if reading the XML
                        // throws, the next call starts over with a fresh map.
                        skinItemsLoaded = true;

                        ApiLogs.Debug("是否加载皮肤：" + items[0].Key);
                        return SkinItems;
                    }
                }

                // Reached by a thread that waited on the lock while another thread built the list;
                // it then returns the finished map below.
                ApiLogs.Debug("加载皮肤测试：");
            }
            else
            {
                return SkinItems;
            }

            return SkinItems;
        }

        private static void LoadXML()
        {
            // Needs a current HTTP request to map the path, and a missing Skin.xml simply leaves
            // the defaults in place.
            string fileName = HttpContext.Current.Server.MapPath("~/Skin.xml");

            if (!File.Exists(fileName))
            {
                return;
            }

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(fileName);
            XmlNodeList assemblyList = doc.SelectNodes("/skins/assembly");
            if (assemblyList != null)
            {
                foreach (XmlNode asmItem in assemblyList)
                {
                    // Each assembly element needs a name attribute, and each skin element needs
                    // key, name and path attributes. Repeated assembly names share one list,
                    // because a new list is added only for an unseen name.
                    string assemblyName = asmItem.Attributes["name"].Value.Trim();
                    List<SkinModel> itemList = new List<SkinModel>();

                    if (!SkinItems.ContainsKey(assemblyName))
                    {
                        SkinItems.Add(assemblyName, itemList);
                    }

                    var skinList = asmItem.SelectNodes("skin");
                    if (skinList != null)
                    {
                        foreach (XmlNode skinItem in skinList)
                        {
                            var list = SkinItems[assemblyName];
                            var skinModel = new SkinModel();
                            skinModel.Key = skinItem.Attributes["key"].Value;
                            skinModel.Name = skinItem.Attributes["name"].Value;
                            skinModel.SkinPath = skinItem.Attributes["path"].Value;

                            // Contains uses SkinModel.Equals, which compares Key only, so the
                            // first entry with a given key wins.
                            if (!list.Contains(skinModel))
                            {
                                list.Add(skinModel);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 加载DLL缓存
        /// </summary>
        internal static Assembly GetAssembly(string fileName)
        {
            Assembly asm = (Assembly)assemblyCache[fileName];

            if (asm == null)
            {
                try
                {
                    // The cache is read again under the lock so that two threads never both load
                    // and store the same file.
                    lock (assemblyCache)
                    {
                        asm = (Assembly)assemblyCache[fileName];
                        if (asm == null)
                        {
                            asm = Assembly.LoadFile(fileName);
                            assemblyCache[fileName] = asm;
                        }
                    }
                }
                catch
                {
                    // Any load failure, such as a missing or invalid file, surfaces as an HTTP 404
                    // naming the file, and nothing is cached for it.
                    throw new HttpException(404, string.Format("皮肤文件加载失败：{0}", fileName));
                }
            }

            return asm;
        }

        /// <summary>
        /// 处理CSS样式中的url相对路径
        /// </summary>
        /// <param name="p_StyleStr">Style样式原始代码</param>
        /// <returns>修改后的css类代码</returns>
        public static string OperateStyle(string p_StyleStr)
        {
            string r_NewStyleStr = string.Empty;
            string p_SolutionPath = AppDomain.CurrentDomain.BaseDirectory;
            string p_AssemblyPath = Path.Combine(Path.GetDirectoryName(new Uri(typeof(Main).Assembly.GetName().CodeBase).LocalPath), "D9.dll");
            if (File.Exists(p_AssemblyPath))
            {
                DateTime p_CurrentTime = SkinManager.GetAssemblyModifiedTime(p_AssemblyPath);
                // The number of seconds from a fixed reference moment to the assembly time becomes
                // the version number, so a different assembly time gives different URLs.
                int p_TimeSpan = (int)((p_CurrentTime.Ticks - new DateTime(2008, 5, 12, 0, 0, 0).Ticks) / (TimeSpan.TicksPerSecond));

                r_NewStyleStr = string.Format("{0}R.axd?{1}/", WebUtils.AppRootPath, "v=" + p_TimeSpan + "&r=D9");
            }

            // Only url(" with a double quote is rewritten: url("img/a.png") becomes
            // url("<root>R.axd?v=N&r=D9/img/a.png"). When D9.dll is absent the prefix is empty and
            // the text is unchanged.
            p_StyleStr = p_StyleStr.Replace("url(\"", "url(\"" + r_NewStyleStr);

            return p_StyleStr;
        }

        internal static DateTime GetAssemblyModifiedTime(string filename)
        {
            DateTime defTime = new DateTime(2000, 1, 1, 0, 0, 0);
            Assembly asm = (Assembly)assemblyCache[filename];
            // A cached assembly always yields the version-based time. An uncached one is loaded
            // but not stored, and uses that time only when Build is at least 3210; otherwise it
            // uses its file write time cut to whole seconds.
            if (asm == null)
            {
                lock (assemblyCache)
                {
                    asm = (Assembly)assemblyCache[filename];
                    if (asm == null)
                    {
                        asm = Assembly.LoadFile(filename);
                    }
                    AssemblyName assemblyName = asm.GetName();
                    DateTime writeDate = File.GetLastWriteTime(new Uri(assemblyName.CodeBase).LocalPath);
                    DateTime tempTime = new DateTime(writeDate.Year, writeDate.Month, writeDate.Day, writeDate.Hour, writeDate.Minute, writeDate.Second);
                    // The version-based time is defTime plus Build days plus Revision times two
                    // seconds; for example, Build 4000 with Revision 30 adds 4000 days and 60
                    // seconds.
                    defTime = assemblyName.Version.Build >= 3210
                           ? defTime.AddDays(assemblyName.Version.Build).AddSeconds(assemblyName.Version.Revision * 2)
                           : tempTime;
                }
            }
            else
            {
                AssemblyName assemblyName = asm.GetName();
                defTime = defTime.AddDays(assemblyName.Version.Build).AddSeconds(assemblyName.Version.Revision * 2);
            }
            return defTime;
        }

        /// <summary>
        /// 加载资源集合
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static Assembly GetRescourceAssembly(string name)
        {
            string fileName = Path.Combine(Path.GetDirectoryName(new Uri(typeof(Main).Assembly.GetName().CodeBase).LocalPath), name + ".dll");

            // Returns null when no DLL of that name sits beside the main assembly; otherwise
            // loading goes through the shared cache.
            if (File.Exists(fileName))
            {
                return GetAssembly(fileName);
            }
            return null;
        }

        /// <summary>
        /// 读取资源文件
        /// </summary>
        /// <param name="assembly">资源文件所在程序集</param>
        /// <param name="resourcePath">资源文件路径</param>
        /// <returns>流文件</returns>
        public static Stream LoadResourceStream(Assembly assembly, string resourcePath)
        {
            //链接
            resourcePath = "D9/" + resourcePath;
            // Manifest names use dots, so css/main.css becomes D9.css.main.css, and an unknown
            // name returns a null stream.
            string r_Path = resourcePath.Replace("/", ".");
            //返回
            return assembly.GetManifestResourceStream(r_Path);
        }
    }

    public class SkinModel
    {
        public string Key { get; set; }

        public string Name { get; set; }

        public string SkinPath { get; set; }

        /// <summary>
        /// Equal when the other object is also a SkinModel with the same Key, whatever its Name or
        /// SkinPath; otherwise it falls back to reference equality.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (this.GetType() != obj.GetType())
            {
                return false; //类型都不一样，肯定false
            }
            else
            {
                SkinModel dwg = obj as SkinModel;
                if (this.Key == dwg.Key)
                {
                    return true;
                }
            }
            return base.Equals(obj);
        }

        /// <summary>
        /// Hashing uses Key, matching Equals, so hash-based lookups match models by Key too.
        /// </summary>
        public override int GetHashCode()
        {
            return Key == null ? 0 : Key.GetHashCode();
        }
    }
}
