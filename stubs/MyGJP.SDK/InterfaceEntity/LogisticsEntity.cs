// Stands in for MyGJP.SDK.InterfaceEntity.LogisticsEntity of the shop platform SDK: the request for the logistics companies (no fields).
namespace MyGJP.SDK.InterfaceEntity
{
    public class LogisticsEntity
    {
    }
}
