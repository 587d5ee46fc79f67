// Stands in for MyGJP.SDK.InterfaceEntity.PtypeUpdateEntity of the shop platform SDK: a shop listing bound to goods.
namespace MyGJP.SDK.InterfaceEntity
{
    public class PtypeUpdateEntity
    {
        public string eshopid { get; set; }

        public string numiid { get; set; }

        public string skuid { get; set; }

        public string outerid { get; set; }

        public string props { get; set; }
    }
}
