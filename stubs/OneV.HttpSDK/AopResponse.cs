// Stands in for OneV.HttpSDK.AopResponse: the base class of the service's XML answers.
using System;

namespace OneV.HttpSDK
{
    /// <summary>
    /// 接口应答的基类
    /// </summary>
    [Serializable]
    public abstract class AopResponse
    {
    }
}
