using System;

namespace D9.Master
{
    [AttributeUsage(AttributeTargets.Class)]
    public class MasterNeedLoginAttribute : System.Attribute
    {
        public MasterNeedLoginAttribute()
        { }

        /// <summary>
        /// A page marked [NoNeedLogin] (the administrator's sign-in) opens without the administrator
        /// signed in, though its base page asks for it.
        /// </summary>
        public static bool CheckNeedLogin(Type type)
        {
            return type.IsDefined(typeof(MasterNeedLoginAttribute), true)
                && !type.IsDefined(typeof(Galbenia.Web.Script.NoNeedLoginAttribute), false);
        }
    }
}
