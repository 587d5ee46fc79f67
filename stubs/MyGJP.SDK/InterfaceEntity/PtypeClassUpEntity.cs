// Stands in for MyGJP.SDK.InterfaceEntity.PtypeClassUpEntity of the shop platform SDK: a goods category to upload.
namespace MyGJP.SDK.InterfaceEntity
{
    public class PtypeClassUpEntity
    {
        public string outerID { get; set; }

        public string parOuterID { get; set; }

        public string FullName { get; set; }

        public int isDelete { get; set; }
    }
}
