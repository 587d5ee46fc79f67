namespace Galbenia.Web.Ajax
{
    /// <summary>
    /// 数据源指定客户端应显示的页号（例如定位到某一行所在的页）；小于 0 表示不指定。
    /// </summary>
    public interface IPagerDataSourceGetPageIndex
    {
        int GetPageIndex();
    }
}
