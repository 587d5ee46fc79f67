using D9.Interface.Model;

namespace D9.Interface.BLL
{
    /// <summary>
    /// 增删改查
    /// </summary>
    /// <typeparam name="Tmodel">数据模型</typeparam>
    public interface IAction<Tmodel>
    {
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
        /// 查询，树形数据放在 CustomData
        /// </summary>
        IResultData QueryData<T>(T queryFilter);
    }
}
