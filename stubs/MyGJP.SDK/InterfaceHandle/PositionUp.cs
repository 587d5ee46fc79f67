// Stands in for MyGJP.SDK.InterfaceHandle.PositionUp of the shop platform SDK: the upload of warehouse positions.
using System.Collections.Generic;
using MyGJP.SDK.InterfaceEntity;

namespace MyGJP.SDK.InterfaceHandle
{
    public class PositionUp : BaseCallAPI<List<PositionUpEntity>>
    {
    }
}
