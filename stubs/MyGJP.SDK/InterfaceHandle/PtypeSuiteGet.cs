// Stands in for MyGJP.SDK.InterfaceHandle.PtypeSuiteGet of the shop platform SDK: one page of the platform's goods suites.
using MyGJP.SDK.InterfaceEntity;

namespace MyGJP.SDK.InterfaceHandle
{
    public class PtypeSuiteGet : BaseCallAPI<PtypeSuiteGetEntity>
    {
    }
}
