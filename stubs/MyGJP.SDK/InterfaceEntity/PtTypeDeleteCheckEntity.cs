// Stands in for MyGJP.SDK.InterfaceEntity.PtTypeDeleteCheckEntity of the shop platform SDK: a warehouse position whose deletion is checked.
namespace MyGJP.SDK.InterfaceEntity
{
    public class PtTypeDeleteCheckEntity
    {
        public string typeid { get; set; }

        public string outerid { get; set; }
    }
}
