// Stands in for MyGJP.SDK.InterfaceHandle.PropValueUpHandle of the shop platform SDK: the upload of goods property values.
using System.Collections.Generic;
using MyGJP.SDK.InterfaceEntity;

namespace MyGJP.SDK.InterfaceHandle
{
    public class PropValueUpHandle : BaseCallAPI<List<PropValueUpEntity>>
    {
    }
}
