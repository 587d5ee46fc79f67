using Galbenia.Web.Script;

namespace D9.Interface.DAL
{
    /// <summary>
    /// 数据访问层，BLL 把它打开的数据库连接交给 Db
    /// </summary>
    public interface IDataContext
    {
        /// <summary>
        /// 数据库操作
        /// </summary>
        DbHelper Db { get; set; }
    }
}
