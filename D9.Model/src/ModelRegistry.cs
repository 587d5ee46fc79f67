/*
 * StructureMap registry that maps the three result interfaces to their concrete classes.
 */
using StructureMap;
using StructureMap.Configuration.DSL;
using D9.Model;
using D9.Interface.Model;

namespace D9.Model
{
    /// <summary>
    /// 模型注册
    /// </summary>
    public class ModelRegistry : Registry
    {

        public ModelRegistry()
        {
            // RegistryType is virtual and called from the constructor, so an override in a
            // subclass runs before that subclass's own constructor body.
            this.RegistryType();
        }

        /// <summary>
        /// 类型注册
        /// </summary>
        public virtual void RegistryType()
        {
            For<IResultData>().Use<ResultData>();
            For<IResultHash>().Use<ResultHash>();
            For<IResultInfo>().Use<ResultInfo>();
        }
    }

}
