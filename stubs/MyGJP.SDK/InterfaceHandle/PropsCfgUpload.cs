// Stands in for MyGJP.SDK.InterfaceHandle.PropsCfgUpload of the shop platform SDK: the upload of the goods property settings.
using MyGJP.SDK.InterfaceEntity;

namespace MyGJP.SDK.InterfaceHandle
{
    public class PropsCfgUpload : BaseCallAPI<PropsCfgEntity>
    {
    }
}
