// Stands in for MyGJP.SDK.InterfaceEntity.PtypeSuiteGetEntity of the shop platform SDK: the request for one page of goods suites.
namespace MyGJP.SDK.InterfaceEntity
{
    public class PtypeSuiteGetEntity : PageEntity
    {
    }
}
