// Stands in for MyGJP.SDK.InterfaceHandle.KtypeDelete of the shop platform SDK: the deletion of warehouses.
using System.Collections.Generic;
using MyGJP.SDK.InterfaceEntity;

namespace MyGJP.SDK.InterfaceHandle
{
    public class KtypeDelete : BaseCallAPI<List<KtypeUpNewEntity>>
    {
    }
}
