// Stands in for MyGJP.SDK.InterfaceEntity.WebGetPtypeEntity of the shop platform SDK: the request for one page of a shop's listings.
namespace MyGJP.SDK.InterfaceEntity
{
    public class WebGetPtypeEntity
    {
        public string eshopid { get; set; }

        public string sellercid { get; set; }

        public string outerid { get; set; }

        public int pageno { get; set; }

        public int pagesize { get; set; }
    }
}
