using D9.DAL.SysSet;
using D9.Interface;
using D9.Interface.Model;
using D9.Model;
using Galbenia.Web.Script;

namespace D9.BLL.SysSet
{
    /// <summary>
    /// 系统参数配制 (registered for ISysCfg by RegistryBLL)
    /// </summary>
    [AutoCreateDAL]
    public class ConfigManagerBLL : BLLParent<ConfigManagerDAL, ConfigManagerModel>, ISysCfg
    {
        /// <summary>
        /// 查询: every stored parameter by its ConfigKey name, in Data.
        /// </summary>
        public IResultData Query<T>(T model)
        {
            return ResultOf.Data(this, () => DAL.Query());
        }

        /// <summary>
        /// 保存 the parameters of hashObj named by their ConfigKey.
        /// </summary>
        public IResultData Update(IHashObject hashObj)
        {
            return ResultOf.Run(this, () => DAL.Update(hashObj));
        }

        /// <summary>
        /// 查询省市区: the areas under obj's ParID (the provinces under the root 1 when none is given).
        /// </summary>
        public IResultData QueryArea(IHashObject obj)
        {
            return ResultOf.Data(this, () => DAL.QueryArea(obj.GetValue<int>("ParID", 1)));
        }
    }
}
