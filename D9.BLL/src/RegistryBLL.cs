/*
 * StructureMap registry that maps four service interfaces to their business classes when
 * constructed.
 */
using StructureMap;
using StructureMap.Configuration.DSL;
using D9.BLL;
namespace D9.BLL
{
    /// <summary>
    /// 结构
    /// </summary>
    public class RegistryBLL : Registry
    {
        public RegistryBLL()
        {
            // The virtual method runs from the constructor, so an override runs before the
            // subclass's own constructor body and cannot rely on its fields.
            RegistryType();
        }

        /// <summary>
        /// 参数注入
        /// </summary>
        public virtual void RegistryType()
        {
            For<D9.Interface.ISysCfg>().Add<D9.BLL.SysSet.ConfigManagerBLL>();//系统参数配制
            For<D9.Interface.BLL.IOperator>().Add<D9.BLL.SysSet.OperatorBLL>();//操作员
            For<D9.Interface.BLL.IRole<D9.Model.SysSet.RoleModel>>().Add<D9.BLL.SysSet.RoleBLL>();//角色管理
            For<D9.Interface.BLL.ISysRebuild>().Add<D9.BLL.SysSet.SysRebuildBLL>();//系统重建
        }
    }
}
