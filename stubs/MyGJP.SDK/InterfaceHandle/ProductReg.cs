// Stands in for MyGJP.SDK.InterfaceHandle.ProductReg of the shop platform SDK: the binding of the product to a platform account.
using MyGJP.SDK.InterfaceEntity;

namespace MyGJP.SDK.InterfaceHandle
{
    public class ProductReg : BaseCallAPI<ProductRegEntity>
    {
    }
}
