namespace Galbenia.Web.Ajax
{
    /// <summary>
    /// 数据源交给客户端表格的设置。
    /// </summary>
    public interface IPagerDataSourceGetSettings
    {
        object GetSettings();
    }
}
