// Stands in for MyGJP.SDK.InterfaceEntity.FeeBillGetEntity of the shop platform SDK: the request for one page of freight fee bills.
using System;

namespace MyGJP.SDK.InterfaceEntity
{
    public class FeeBillGetEntity : PageEntity
    {
        public DateTime Startdate { get; set; }

        public DateTime Enddate { get; set; }

        public string Fields { get; set; }
    }
}
