// Stands in for MyGJP.SDK.SDKVersion of the shop platform SDK: which product uses the SDK.
namespace MyGJP.SDK
{
    public enum SDKVersion
    {
        D9
    }
}
