// Stands in for MyGJP.SDK.InterfaceHandle.LogisticsDown of the shop platform SDK: the download of logistics companies.
using MyGJP.SDK.InterfaceEntity;

namespace MyGJP.SDK.InterfaceHandle
{
    public class LogisticsDown : BaseCallAPI<LogisticsEntity>
    {
    }
}
