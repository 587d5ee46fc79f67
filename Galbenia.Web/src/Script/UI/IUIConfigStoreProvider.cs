/*
 * Saves and loads untyped configuration objects keyed by an element ID string.
 */
using System;

namespace Galbenia.Web.Script.UI {
    /// <summary>
    /// 用于存储控件中的配置信息，如Splitter分割条的位置等。
    /// </summary>
    public interface IUIConfigStoreProvider {
        void SaveData(String elementId,Object data);
        Object LoadData(string elementId);
    }
}
