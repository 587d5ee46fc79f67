namespace Galbenia.Web.Ajax
{
    /// <summary>
    /// 数据源在查询后交给客户端的查询状态（例如合计行、提示信息）。
    /// </summary>
    public interface IPagerDataSourceGetQueryState
    {
        object GetQueryState();
    }
}
