// Stands in for MyGJP.SDK.InterfaceHandle.PasswordReSet of the shop platform SDK: the reset of a platform account's password.
using MyGJP.SDK.InterfaceEntity;

namespace MyGJP.SDK.InterfaceHandle
{
    public class PasswordReSet : BaseCallAPI<PasswordReSetEntity>
    {
    }
}
