// Stands in for MyGJP.SDK.InterfaceHandle.ShopsGet of the shop platform SDK: the list of the account's online shops.
using MyGJP.SDK.InterfaceEntity;

namespace MyGJP.SDK.InterfaceHandle
{
    public class ShopsGet : BaseCallAPI<ShopsGetEntity>
    {
    }
}
