// Stands in for MyGJP.SDK.InterfaceEntity.PositionUpEntity of the shop platform SDK: a warehouse position to upload.
namespace MyGJP.SDK.InterfaceEntity
{
    public class PositionUpEntity
    {
        public string OuterId { get; set; }

        public string Position { get; set; }

        public string KtypeOuterid { get; set; }

        public int isDelete { get; set; }
    }
}
