// Stands in for MyGJP.SDK.HttpSDK.Param.GraspProInfo of the shop platform SDK: the product that
// calls the platform.
namespace MyGJP.SDK.HttpSDK.Param
{
    public class GraspProInfo
    {
        public string Name { get; set; }

        public string Tag { get; set; }

        public string Version { get; set; }
    }
}
