// Stands in for MyGJP.SDK.InterfaceEntity.PageEntity of the shop platform SDK: the paging of a download request.
namespace MyGJP.SDK.InterfaceEntity
{
    public class PageEntity
    {
        public int PageNo { get; set; }

        public int PageSize { get; set; }

        public bool UseHasNext { get; set; }
    }
}
