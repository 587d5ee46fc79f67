// Stands in for MyGJP.SDK.InterfaceHandle.KtypeUpNew of the shop platform SDK: the upload of warehouses.
using System.Collections.Generic;
using MyGJP.SDK.InterfaceEntity;

namespace MyGJP.SDK.InterfaceHandle
{
    public class KtypeUpNew : BaseCallAPI<List<KtypeUpNewEntity>>
    {
    }
}
