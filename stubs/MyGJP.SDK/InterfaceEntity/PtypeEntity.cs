// Stands in for MyGJP.SDK.InterfaceEntity.PtypeEntity of the shop platform SDK: goods to upload.
using System.Collections.Generic;

namespace MyGJP.SDK.InterfaceEntity
{
    public class PtypeEntity
    {
        public string OuterId { get; set; }

        public string UserCode { get; set; }

        public string FullName { get; set; }

        public string Name { get; set; }

        public string Price { get; set; }

        public string Area { get; set; }

        public string Type { get; set; }

        public string Standard { get; set; }

        public string weight { get; set; }

        public string parouterid { get; set; }

        public string Unit { get; set; }

        public string barcode { get; set; }

        public string xcodetype { get; set; }

        public int isStop { get; set; }

        public int isDelete { get; set; }

        public List<PtypeUnits> Units { get; set; }

        public List<PtypeProps> Skus { get; set; }
    }
}
