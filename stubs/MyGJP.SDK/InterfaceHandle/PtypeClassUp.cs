// Stands in for MyGJP.SDK.InterfaceHandle.PtypeClassUp of the shop platform SDK: the upload of goods categories.
using System.Collections.Generic;
using MyGJP.SDK.InterfaceEntity;

namespace MyGJP.SDK.InterfaceHandle
{
    public class PtypeClassUp : BaseCallAPI<List<PtypeClassUpEntity>>
    {
    }
}
