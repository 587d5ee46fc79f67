/*
 * Resolves IBaseInfo<Tmodel> implementations through StructureMap, using the name of a
 * BaseInfoType value as the lookup key. A lazily created singleton does the lookup, and the static
 * CreateInstall helper just forwards to that singleton.
 */
using StructureMap;
using D9.Interface.BLL;
using D9.Interface.Model;
namespace D9.BLL.BaseInfo
{
    public class BaseManager
    {
        /// <summary>
        /// Stays null until Instance is first read.
        /// </summary>
        private static BaseManager instance = null;
        private static readonly object lockInstall = new object();
        private BaseManager() { }
        public static BaseManager Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (lockInstall)
                    {
                        // The second null check inside the lock stops two threads that both saw
                        // null outside it from each creating an instance.
                        if (instance == null)
                        {
                            instance = new BaseManager();
                        }
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// 创建实例
        /// </summary>
        /// <param name="_type">类型</param>
        /// <returns></returns>
        public virtual IBaseInfo<Tmodel> InvokeFactory<Tmodel>(BaseInfoType _type) where Tmodel:IModel
        {
            // DefaultModel has no registered lookup and always throws.
            if(_type==BaseInfoType.DefaultModel)
            {
                throw new System.Exception("未实现");
            }
            else
            {
                // The enum member's name is the key, so a member named X resolves the
                // IBaseInfo<Tmodel> that StructureMap has registered under the name "X".
                return ObjectFactory.GetNamedInstance<IBaseInfo<Tmodel>>(System.Enum.GetName(typeof(BaseInfoType), _type));
            }

        }
        
        /// <summary>
        /// 创建实例
        /// </summary>
        /// <param name="_type"></param>
        /// <returns></returns>
        public static IBaseInfo<Tmodel> CreateInstall<Tmodel>(BaseInfoType _type) where Tmodel:IModel
        {
            return Instance.InvokeFactory<Tmodel>(_type);
        }
    }
}
