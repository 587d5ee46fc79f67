// Stands in for MyGJP.SDK.InterfaceHandle.CompanyReg of the shop platform SDK: the registration of a platform account.
using MyGJP.SDK.InterfaceEntity;

namespace MyGJP.SDK.InterfaceHandle
{
    public class CompanyReg : BaseCallAPI<CompanyRegEntity>
    {
    }
}
