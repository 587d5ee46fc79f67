// Stands in for MyGJP.SDK.InterfaceEntity.EtypeUpEntity of the shop platform SDK: an employee to upload or delete.
namespace MyGJP.SDK.InterfaceEntity
{
    public class EtypeUpEntity
    {
        public string typeid { get; set; }

        public string usercode { get; set; }

        public string fullname { get; set; }

        public string namepy { get; set; }

        public string phone { get; set; }

        public string comment { get; set; }

        public bool isdelete { get; set; }

        public bool isstop { get; set; }
    }
}
