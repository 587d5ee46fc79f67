namespace Galbenia.Web.Script.UI
{
    /// <summary>
    /// ListView 的分页器：由 ListView 创建，翻页时刷新 ListView 的数据项。
    /// </summary>
    public class ListPager : Pager
    {
        public ListPager(ListView view)
            : base(view)
        {
        }
    }
}
