using System;

namespace D9.Master
{
    [AttributeUsage(AttributeTargets.Class)]
    public class MasterNeedLoginAttribute : System.Attribute
    {
        public MasterNeedLoginAttribute()
        { }

        public static bool CheckNeedLogin(Type type)
        {
            return type.IsDefined(typeof(MasterNeedLoginAttribute), true);
        }
    }
}
