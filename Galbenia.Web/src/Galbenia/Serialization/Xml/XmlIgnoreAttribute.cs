using System;

namespace Galbenia.Serialization.Xml
{
    /// <summary>
    /// 加在属性上，在序列化时排除这个属性。
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class XmlIgnoreAttribute : Attribute
    {
    }
}
