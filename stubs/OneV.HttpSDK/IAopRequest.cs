// Stands in for OneV.HttpSDK.IAopRequest<T>: what a request class tells the SDK client about itself.
using System.Collections.Generic;

namespace OneV.HttpSDK
{
    /// <summary>
    /// 接口请求
    /// </summary>
    /// <typeparam name="T">应答类型</typeparam>
    public interface IAopRequest<T> where T : AopResponse
    {
        string GetApiName();

        string GetApiVersion();

        void SetApiVersion(string apiVersion);

        string GetProdCode();

        void SetProdCode(string prodCode);

        string GetNotifyUrl();

        void SetNotifyUrl(string notifyUrl);

        bool GetNeedEncrypt();

        void SetNeedEncrypt(bool needEncrypt);

        IDictionary<string, string> GetParameters();

        AopObject GetModel();

        void SetModel(AopObject bizModel);
    }
}
