// Stands in for OneV.HttpSDK.AopObject: the base class of the business models a request carries.
using System;

namespace OneV.HttpSDK
{
    /// <summary>
    /// 请求业务模型的基类
    /// </summary>
    [Serializable]
    public abstract class AopObject
    {
    }
}
