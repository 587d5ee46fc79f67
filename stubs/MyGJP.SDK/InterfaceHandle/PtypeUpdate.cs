// Stands in for MyGJP.SDK.InterfaceHandle.PtypeUpdate of the shop platform SDK: the binding of shop listings to goods.
using System.Collections.Generic;
using MyGJP.SDK.InterfaceEntity;

namespace MyGJP.SDK.InterfaceHandle
{
    public class PtypeUpdate : BaseCallAPI<List<PtypeUpdateEntity>>
    {
    }
}
