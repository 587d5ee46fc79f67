// Stands in for MyGJP.SDK.InterfaceEntity.KtypeUpNewEntity of the shop platform SDK: a warehouse to upload or delete.
namespace MyGJP.SDK.InterfaceEntity
{
    public class KtypeUpNewEntity
    {
        public string typeid { get; set; }

        public string usercode { get; set; }

        public string fullname { get; set; }

        public string name { get; set; }

        public string namepy { get; set; }

        public string contactor { get; set; }

        public string zip { get; set; }

        public string phone { get; set; }

        public string address { get; set; }

        public string comment { get; set; }

        public bool isdelete { get; set; }

        public bool isstop { get; set; }
    }
}
