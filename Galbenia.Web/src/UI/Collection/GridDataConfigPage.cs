/*
 * Base page that finds an IGridDataConditionProcessor and exposes AJAX web methods that forward
 * condition deletes and saves to it. The processor is resolved lazily, either from a "path"
 * request parameter or from a "directory?type" string remembered in session. The directory serves
 * as the assembly name and the type is created by reflection. Once found, the processor is cached
 * in a field for the life of the page instance.
 */
using System;
using System.Web;
using System.Reflection;
using Galbenia.Web.Script;
using Galbenia.Web.Handlers;

namespace Galbenia.Web.UI.Collection {
    public class GridDataConfigPage : Page {
        public static readonly String ConditionText = "Text";
        public static readonly String ConditionValue = "Value";
        public static readonly String ConditionTag = "Tag";

        public static readonly String SessionKey = "collectionConfigPage";


        public IGridDataConditionProcessor gridDataProcessor = null;

        public IGridDataConditionProcessor GridDataProcessor {
            get {
                // A non-null cached processor is returned without looking at the request or
                // session again.
                if (gridDataProcessor != null) {
                    return gridDataProcessor;
                }
                object tmpVal;
                // A "path" parameter takes precedence over any value in session.
                if (Context.RequestParams != null && Context.RequestParams.TryGetValue("path", out tmpVal) && tmpVal != null) {
                    PageInfo pageinfo = new PageInfo();
                    string configPath = tmpVal.ToString() + ".gspx";
                    string DirectoryName = pageinfo.ParsePath(ref configPath);
                    // Slashes become dots before the extension is stripped; for example
                    // "x/Page.gspx" becomes "x.Page.gspx" and then "x.Page".
                    string FileName = System.IO.Path.GetFileNameWithoutExtension(configPath.Replace('/', '.'));

                    string targetName = DirectoryName + "." + FileName;
                    object targetPage = CreateInstance(DirectoryName, targetName);
                    gridDataProcessor = targetPage as IGridDataConditionProcessor;

                    // Session is written only when the created instance implements the interface,
                    // so later requests without "path" can reuse it.
                    if (gridDataProcessor != null) {
                        Session[SessionKey] = String.Format("{0}?{1}", DirectoryName, targetName);
                    }
                }
                else if (Session[SessionKey] != null) {
                    object targetPage = GetTargetPage(Session[SessionKey].ToString());
                    gridDataProcessor = targetPage as IGridDataConditionProcessor;

                }
                return gridDataProcessor;
            }
        }

        internal static object GetTargetPage(string collectionConfigPage) {
            // The first part is the assembly name and the second the type name; a string without
            // '?' makes arr[1] throw IndexOutOfRangeException.
            string[] arr = collectionConfigPage.Split('?');
            return CreateInstance(arr[0], arr[1]);

        }

        private static object CreateInstance(string assemblyName, string controllerName) {
            Assembly targetAssembly = ResourceHandler.GetAssembly(assemblyName);
            // The lookup ignores case and returns null instead of throwing when no type matches.
            Type TargetType = targetAssembly.GetType(controllerName, false, true);
            // A type that exists but does not implement IGridDataConditionProcessor yields null
            // rather than an instance.
            if (TargetType != null && !typeof(IGridDataConditionProcessor).IsAssignableFrom(TargetType)) {
                return null;
            }
            return Activator.CreateInstance(TargetType);
        }

        /// <summary>
        /// 删除汇总信息
        /// </summary>
        /// <param name="data"></param>
        [Galbenia.Web.Ajax.WebMethod]
        public void DelCollection(IHashObject data) {
            // Reads the gridId, model and itemName keys from the posted data.
            this.GridDataProcessor.RemoveCollectionConditionByName(data.GetValue<string>("gridId"), data.GetValue<GridDataConditionModel>("model"), data.GetValue<string>("itemName")); 
        }
        /// <summary>
        /// 保存汇总信息
        /// </summary>
        /// <param name="data"></param>
        [Galbenia.Web.Ajax.WebMethod]
        public void SaveCollection(IHashObject data) {

            // The details value is passed through untyped as an object.
            this.GridDataProcessor.SaveCollectionCondition(data.GetValue<string>("gridId"), data.GetValue<GridDataConditionModel>("model"), data.GetValue<string>("itemName"), data.GetValue<object>("details")); 
        }


        /// <summary>
        /// 废弃接口
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        public Boolean DoCollection(IHashObject data) {
            // Returns true without touching the processor.
            return true;
        }

    }
}
