/*
 * Contract that receives sort orders as an array of DataOrder.
 */
namespace Galbenia.Web.Script {
    public interface IPagerDataSort {
        void SetOrders(DataOrder[] orders);
    }
}
