using System;
using D9.Interface.BLL;
using D9.Interface.Model;

namespace D9.BLL.OpeningData
{
    /// <summary>
    /// 开账助手(TAB)类型
    /// </summary>
    public enum OpeningDataType
    {
        /// <summary>
        /// 未知
        /// </summary>
        Null,

        /// <summary>
        /// 往来
        /// </summary>
        Arap,

        /// <summary>
        /// 库存
        /// </summary>
        Stock,

        /// <summary>
        /// 资产负债表
        /// </summary>
        Finance
    }

    /// <summary>
    /// 开账助手(TAB)管理
    /// </summary>
    public class OpeningManager
    {
        /// <summary>
        /// 初始化开账助手(Tab)对象
        /// </summary>
        /// <typeparam name="TModel">数据模型</typeparam>
        /// <param name="_type">开账助手类型</param>
        public static IOpeningData<TModel> CreateInstall<TModel>(OpeningDataType _type) where TModel : IModel
        {
            // Null has no registered instance, so it is rejected before the lookup.
            if (_type == OpeningDataType.Null)
            {
                throw new Exception("未实现");
            }
            // Resolves by the enum member name, which must equal the Pluggable key on the class.
            return StructureMap.ObjectFactory.GetNamedInstance<IOpeningData<TModel>>(Enum.GetName(typeof(OpeningDataType), _type));
        }
    }
}
