// Stands in for MyGJP.SDK.InterfaceHandle.WebGetPtype of the shop platform SDK: one page of an online shop's listings.
using MyGJP.SDK.InterfaceEntity;

namespace MyGJP.SDK.InterfaceHandle
{
    public class WebGetPtype : BaseCallAPI<WebGetPtypeEntity>
    {
    }
}
