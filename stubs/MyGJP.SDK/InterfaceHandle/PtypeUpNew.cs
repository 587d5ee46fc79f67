// Stands in for MyGJP.SDK.InterfaceHandle.PtypeUpNew of the shop platform SDK: the upload of goods.
using System.Collections.Generic;
using MyGJP.SDK.InterfaceEntity;

namespace MyGJP.SDK.InterfaceHandle
{
    public class PtypeUpNew : BaseCallAPI<List<PtypeEntity>>
    {
    }
}
