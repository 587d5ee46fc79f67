// Stands in for MyGJP.SDK.InterfaceEntity.PropsCfgEntity of the shop platform SDK: the goods property settings to upload.
namespace MyGJP.SDK.InterfaceEntity
{
    public class PropsCfgEntity
    {
        public bool CfgEnabled { get; set; }

        public string PropsCfg1Name { get; set; }

        public string PropsCfg2Name { get; set; }
    }
}
