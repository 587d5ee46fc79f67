/*
 * Hook given a grid ID and its GridConfigData before that data is saved.
 */
using System;

namespace Galbenia.Web.Script.UI {
    public interface IGridConfigBeforeSaveData {
        void BeforeSaveData(String gridId, GridConfigData data);
	}
}
