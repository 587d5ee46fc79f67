namespace D9.Interface.DAL
{
    /// <summary>
    /// 数据访问层
    /// </summary>
    public interface IDALContext
    {
    }
}
