// Stands in for MyGJP.SDK.InterfaceHandle.PtTypeDelectCheck of the shop platform SDK: the check whether positions may be deleted on the platform.
using System.Collections.Generic;
using MyGJP.SDK.InterfaceEntity;

namespace MyGJP.SDK.InterfaceHandle
{
    public class PtTypeDelectCheck : BaseCallAPI<List<PtTypeDeleteCheckEntity>>
    {
    }
}
