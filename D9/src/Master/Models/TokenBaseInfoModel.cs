/*
 * Business model that carries a single token string for SDK requests.
 */
using OneV.HttpSDK;

namespace D9.Master.Models
{
    /// <summary>
    /// token基础数据
    /// </summary>
    public class TokenBaseInfoModel:AopObject
    {
        public string TokenInfo { get; set; }
    }
}
