/*
 * Config page that stores two values in the request context: a flag telling whether a grid data
 * processor could be resolved, and the list of condition items. The list always starts with a
 * custom summary entry whose value is "-1" and whose tag is empty. When a processor exists and the
 * request carries gridId, the processor's saved collection names for that grid are appended after
 * it.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.SessionState;
using Galbenia.Web.Script;

namespace Galbenia.Web.UI.Collection {
    public class CollectionConfig : GridDataConfigPage {

        public override void Initialize() {
            base.Initialize();
            // The first read of GridDataProcessor may create the processor from the request or
            // session; later reads return the cached field.
            bool allSaveCondition = this.GridDataProcessor != null;
            this.Context["allSaveCondition"] = allSaveCondition;
            //基本条件
            this.Context["condition"] = GetCollectionConditions(allSaveCondition, this.GridDataProcessor);
        }
        private IHashObjectList GetCollectionConditions(Boolean allSaveCondition, IGridDataConditionProcessor collection) {
            IHashObjectList items = new HashObjectList();

            HashObject hashObject = new HashObject();
            hashObject.Add(ConditionText, "自定义汇总");
            hashObject.Add(ConditionValue, "-1");
            hashObject.Add(ConditionTag, "");
            items.Add(hashObject);

            if (allSaveCondition) {
                object val;
                if (Context.RequestParams.TryGetValue("gridId", out val)) {
                    IHashObjectList handledItems = collection.GetCollectionNames(val.ToString(), GridDataConditionModel.Collection);
                    // The cast holds because items was created as a HashObjectList above.
                    if (handledItems != null) {
                       ((HashObjectList)items).AddRange(handledItems);
                    }
                }
            }


            return items;
            }
    }

}
