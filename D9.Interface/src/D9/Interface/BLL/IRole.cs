using Galbenia.Web.Script;
using D9.Interface.Model;

namespace D9.Interface.BLL
{
    /// <summary>
    /// 角色管理
    /// </summary>
    /// <typeparam name="Tmodel">角色模型</typeparam>
    public interface IRole<Tmodel>
    {
        /// <summary>
        /// 分页参数源
        /// </summary>
        SpPagerDataSource PageDataSource<T>(T _params);

        /// <summary>
        /// 增加
        /// </summary>
        IResultData Add(Tmodel model);

        /// <summary>
        /// 修改
        /// </summary>
        IResultData Update(Tmodel model);

        /// <summary>
        /// 删除
        /// </summary>
        IResultData Delete(Tmodel model);

        /// <summary>
        /// 复制
        /// </summary>
        IResultData Copy(Tmodel model);
    }
}
