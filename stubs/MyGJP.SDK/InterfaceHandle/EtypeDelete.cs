// Stands in for MyGJP.SDK.InterfaceHandle.EtypeDelete of the shop platform SDK: the deletion of employees.
using System.Collections.Generic;
using MyGJP.SDK.InterfaceEntity;

namespace MyGJP.SDK.InterfaceHandle
{
    public class EtypeDelete : BaseCallAPI<List<EtypeUpEntity>>
    {
    }
}
