// Stands in for StructureMap 2.x's [PluginFamily] attribute, which StructureMap 3+ no longer has.
using System;

namespace StructureMap
{
    /// <summary>
    /// Marks an interface whose implementations are picked by name ([Pluggable] keys) through
    /// ObjectFactory.GetNamedInstance.
    /// </summary>
    [AttributeUsage(AttributeTargets.Interface | AttributeTargets.Class, AllowMultiple = false)]
    public class PluginFamilyAttribute : Attribute
    {
    }
}
