/*
 * Prepares the data for a subtotal settings page: Initialize stores in Context whether a grid data
 * processor exists and a list of conditions. The list always starts with a default entry whose
 * value is "-1"; saved subtotal conditions for the grid named by the gridId page parameter are
 * appended when a processor is present.
 */
using System.Collections.Generic;

using Galbenia.Web.Script;
using Galbenia.Web.Common;
using Galbenia.Web.Ajax;

namespace Galbenia.Web.UI.Collection {
    /// <summary>
    /// 自定义统计设置页
    /// </summary>
    public class SubtotalConfig : GridDataConfigPage {
        /// <summary>
        /// 初始化页面
        /// </summary>
        public override void Initialize() {
            base.Initialize();
            bool b = GridDataProcessor != null;
            Context["allSaveCondition"] = b;
            Context["condition"] = GetCollectionConditions(b, GridDataProcessor);
        }

        /// <summary>
        /// Without a processor or without a gridId parameter the list holds only the default entry,
        /// and a null result from GetCollectionNames adds nothing.
        /// </summary>
        IHashObjectList GetCollectionConditions(bool allSaveCondition, IGridDataConditionProcessor collection) {
            IHashObjectList names = new HashObjectList();
            //添加默认数据
            IHashObject hobj = new HashObject();
            hobj.Add(ConditionText, "自定义小计");
            hobj.Add(ConditionValue, "-1");
            hobj.Add(ConditionTag, "");
            names.Add(hobj);
            //添加服务器设定的筛选条件
            if (allSaveCondition) {
                object gridId;
                if (pageParams.TryGetValue("gridId", out gridId)) {
                    IHashObjectList array = collection.GetCollectionNames(gridId.ToString(), GridDataConditionModel.Subtotal);
                    if (array != null) {
                        (names as HashObjectList).AddRange(array);
                    }
                }
            }
            return names;
        }
    }
}
