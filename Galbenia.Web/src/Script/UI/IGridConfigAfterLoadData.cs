/*
 * Hook given a grid ID and its GridConfigData after that data loads.
 */
using System;

namespace Galbenia.Web.Script.UI {
    public interface IGridConfigAfterLoadData {
        void AfterLoadData(String gridId, GridConfigData data);
	}
}
