namespace D9.DAL.Master
{
    /// <summary>
    /// 数据归档：DataArchiveBLL 的 DAL；数据库操作由基类的 Db（BLL 打开的连接）进行
    /// </summary>
    public class DataArchiveDAL : DALParent
    {
    }
}
