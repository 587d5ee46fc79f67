using D9.Interface.DAL;

namespace D9.Interface.Base
{
    /// <summary>
    /// 数据访问基类
    /// </summary>
    public abstract class BaseDAL : IDALContext
    {
    }
}
