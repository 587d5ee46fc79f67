// Stands in for MyGJP.SDK.InterfaceHandle.BaseCallAPI<T> of the shop platform SDK: one interface
// of the platform, called with a parameter of type T. The interface's name is its class name.
using Galbenia.Web.Script;

namespace MyGJP.SDK.InterfaceHandle
{
    public abstract class BaseCallAPI<T>
    {
        /// <summary>
        /// 调用接口，返回调用结果
        /// </summary>
        public ApiResult CallApi(T param)
        {
            return ApiClient.Call(GetType().Name, param);
        }

        /// <summary>
        /// 调用接口，返回平台的应答；没有应答时为 code 与 msg 两项的错误应答
        /// </summary>
        public IHashObject CallAPI(T param)
        {
            return CallApi(param).ToReply();
        }
    }
}
