/*
 * Rebuilds the system only after the super administrator password in the request has been checked,
 * doing both in one database scope and returning a result taken from the container.
 */
using D9.DAL.SysSet;
using D9.Interface.BLL;
using D9.Interface.Model;
using Galbenia.Web.Script;
using StructureMap;

namespace D9.BLL.SysSet
{
    /// <summary>
    /// 系统重建
    /// </summary>
    [AutoCreateDAL]
    public class SysRebuildBLL : BLLParent<SysRebuildDAL, IModel>, ISysRebuild
    {
        /// <summary>
        /// 重建：先核对超级管理员密码（AdminPwd），对了才按选项清除数据
        /// </summary>
        public IResultData Rebuild(IHashObject hashObj)
        {
            IResultData result = ObjectFactory.GetInstance<IResultData>();
            CreateDbHelper(db =>
            {
                // On a wrong password the method returns early with a failure message, and
                // DAL.Rebuild never runs.
                if (!DAL.CheckAdminPwd(hashObj))
                {
                    result.IsSuccess = false;
                    result.CustomData = "超级管理员密码不正确，不能重建系统";
                    return;
                }
                // Rebuild fills the shared result through ref, so its outcome is what the caller
                // receives.
                DAL.Rebuild(hashObj, ref result);
            });
            return result;
        }
    }
}
