// Stands in for MyGJP.SDK.InterfaceHandle.EtypeUp of the shop platform SDK: the upload of employees.
using System.Collections.Generic;
using MyGJP.SDK.InterfaceEntity;

namespace MyGJP.SDK.InterfaceHandle
{
    public class EtypeUp : BaseCallAPI<List<EtypeUpEntity>>
    {
    }
}
