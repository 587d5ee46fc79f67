/*
 * Named grid conditions scoped by grid ID and a Collection or Subtotal model: saving reports
 * success, lookup returns an IHashObject, names come back as a list, and removal goes by name.
 */
using Galbenia.Web.Script;

namespace Galbenia.Web.UI.Collection {
    public enum GridDataConditionModel { Collection, Subtotal }

    public interface IGridDataConditionProcessor {
        bool SaveCollectionCondition(string gridId, GridDataConditionModel model, string name, object condition);
        IHashObject GetCollectionCondition(string gridId, GridDataConditionModel model, string name);
        IHashObjectList GetCollectionNames(string gridId, GridDataConditionModel model);
        void RemoveCollectionConditionByName(string gridId, GridDataConditionModel model, string name);
    }
}
