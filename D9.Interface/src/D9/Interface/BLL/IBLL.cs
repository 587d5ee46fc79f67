namespace D9.Interface.BLL
{
    /// <summary>
    /// 业务逻辑层
    /// </summary>
    public interface IBLL
    {
    }
}
