/*
 * StructureMap registry whose constructor runs the virtual RegistryType hook, which is empty here,
 * so subclasses can register their types.
 */
using StructureMap.Attributes;
using StructureMap.Configuration.DSL;
using StructureMap;

namespace D9.DAL
{
    public class RegistryDAL : Registry
    {
        public RegistryDAL()
        {
            RegistryType();
        }

        public virtual void RegistryType()
        {

        }

    }
}
