using System.Data;
using Galbenia.Web.Script;

namespace D9.BLL
{
    /// <summary>
    /// 首次检查是否继续
    /// </summary>
    public delegate bool ContinueFirstCheck(IHashObject _params, DbHelper db);

    /// <summary>
    /// 分页数据源
    /// </summary>
    public delegate DataTable DbPagerDataSourceEventHandler(DbPagerDataSourceEventArgs e);

    /// <summary>
    /// 登录类型
    /// </summary>
    public enum LoginType
    {
        /// <summary>
        /// The numbers are fixed explicitly, so 0 and 1 keep their meaning if reordered. Master is
        /// also default(LoginType).
        /// </summary>
        Master = 0,
        /// <summary>
        /// Any integer other than 0 or 1 can still be cast to LoginType, so it would match neither
        /// member.
        /// </summary>
        Users = 1,
    }

    /// <summary>
    /// 查询
    /// </summary>
    public delegate T QueryFun<T>(IHashObject _params, DbHelper db);

    /// <summary>
    /// 查询表
    /// </summary>
    public delegate T QueryTypeFunTable<T>(IHashObject _params, DbHelper db);

    /// <summary>
    /// 查询
    /// </summary>
    public delegate T QueryTypeFun<T>(IHashObject _params);

    /// <summary>
    /// 数据库操作
    /// </summary>
    public delegate void deleteEvent(Galbenia.Task.Task db);
}
