// Stands in for MyGJP.SDK.InterfaceHandle.EShopOrderPost of the shop platform SDK: the report of the bills made from shop orders.
using MyGJP.SDK.InterfaceEntity;

namespace MyGJP.SDK.InterfaceHandle
{
    public class EShopOrderPost : BaseCallAPI<EShopOrderPostEntity>
    {
    }
}
