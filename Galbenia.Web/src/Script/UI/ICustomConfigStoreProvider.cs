/*
 * Saves CustomConfigData under a grid ID, loads it by grid ID, and deletes it.
 */
using System;

namespace Galbenia.Web.Script.UI {
    public interface ICustomConfigStoreProvider {
        void SaveData(String gridId, CustomConfigData data);
        void DeleteData(CustomConfigData data);
        CustomConfigData LoadData(string gridId);
    }
}
