// Stands in for MyGJP.SDK.InterfaceEntity.PtypeUnits of the shop platform SDK: one unit and price of uploaded goods.
namespace MyGJP.SDK.InterfaceEntity
{
    public class PtypeUnits
    {
        public string unit { get; set; }

        public string unitrate { get; set; }

        public string barcode { get; set; }

        public string price { get; set; }
    }
}
