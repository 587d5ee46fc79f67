// Stands in for MyGJP.SDK.InterfaceEntity.PtypeProps of the shop platform SDK: one property value (SKU) of uploaded goods.
namespace MyGJP.SDK.InterfaceEntity
{
    public class PtypeProps
    {
        public string OuterId { get; set; }

        public string SkuName { get; set; }

        public string BarCode { get; set; }

        public string proptype { get; set; }

        public int IsDelete { get; set; }
    }
}
