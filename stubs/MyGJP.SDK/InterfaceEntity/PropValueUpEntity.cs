// Stands in for MyGJP.SDK.InterfaceEntity.PropValueUpEntity of the shop platform SDK: a goods property value to upload.
namespace MyGJP.SDK.InterfaceEntity
{
    public class PropValueUpEntity
    {
        public int PptID { get; set; }

        public string PptNo { get; set; }

        public int PropID { get; set; }

        public string Value { get; set; }

        public string Remark { get; set; }

        public bool IsDelete { get; set; }
    }
}
