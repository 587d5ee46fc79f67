// Stands in for MyGJP.SDK.InterfaceHandle.FeeBillGet of the shop platform SDK: one page of the platform's freight fee bills.
using MyGJP.SDK.InterfaceEntity;

namespace MyGJP.SDK.InterfaceHandle
{
    public class FeeBillGet : BaseCallAPI<FeeBillGetEntity>
    {
    }
}
