/*
 * Contract returning a GridCollectionPagerDataSource built from a ConditionParam.
 */
using System.Data.Common;
using Galbenia.Web.Script;

namespace Galbenia.Web.UI.Collection {
    public interface IGridDataCollectionDashboard {
        GridCollectionPagerDataSource GetPagerDataSource(ConditionParam param);
    }
}
