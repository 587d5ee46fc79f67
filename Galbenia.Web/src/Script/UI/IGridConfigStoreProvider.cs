/*
 * Saves and loads GridConfigData keyed by a grid ID string.
 */
using System;

namespace Galbenia.Web.Script.UI {
    public interface IGridConfigStoreProvider {
        void SaveData(String gridId, GridConfigData data);
        GridConfigData LoadData(string gridId);       
	}
}
