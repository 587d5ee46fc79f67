// Stands in for MyGJP.SDK.InterfaceEntity.ShopsGetEntity of the shop platform SDK: the request for the account's online shops (no fields).
namespace MyGJP.SDK.InterfaceEntity
{
    public class ShopsGetEntity
    {
    }
}
