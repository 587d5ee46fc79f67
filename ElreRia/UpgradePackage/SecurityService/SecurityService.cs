/*
 * A SOAP client for a network dongle service, built on SoapHttpClientProtocol. Login must come
 * first: it returns the handle in Pi.Handle, which SuperCheck and Logout then take.
 * ProductInfoR3Ex and ErrorInfo are the serialized request and reply types in the tempuri.org
 * namespace. The completed-event argument classes carry only the error, cancel flag and user
 * state.
 */
using System;
using System.ComponentModel;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace ElreRia.UpgradePackage.SecurityService
{
    /// <summary>
    /// 网络加密锁服务(SecurityService.asmx)的客户端。地址取自设置
    /// Setup_SecurityService_SecurityService，调用前可由 Url 改写。
    /// </summary>
    [WebServiceBinding(Name = "SecurityServiceSoap", Namespace = "http://tempuri.org/")]
    public class SecurityService : SoapHttpClientProtocol
    {
        public SecurityService()
        {
            // Url is only a default; callers can overwrite it before any call.
            this.Url = global::ElreRia.UpgradePackage.Properties.Settings.Default.Setup_SecurityService_SecurityService;
        }

        /// <summary>
        /// 登录加密锁，成功返回0并在 Pi.Handle 中带回句柄，失败返回错误号并填写 error。
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/Login", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public int Login(ref ProductInfoR3Ex Pi, ref ErrorInfo error)
        {
            // Invoke returns the method's return value at index 0, followed by the ref parameters
            // in declared order. A SOAP fault or network error throws instead.
            object[] results = this.Invoke("Login", new object[] { Pi, error });
            // Assigning the ref parameters back lets the caller see the handle and the error
            // filled in by the service.
            Pi = (ProductInfoR3Ex)results[1];
            error = (ErrorInfo)results[2];
            return (int)results[0];
        }

        /// <summary>
        /// 验证已登录的加密锁
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/SuperCheck", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool SuperCheck(int handle)
        {
            // Pass the handle that Login put into Pi.Handle.
            object[] results = this.Invoke("SuperCheck", new object[] { handle });
            return (bool)results[0];
        }

        /// <summary>
        /// 退出登录
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/Logout", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public void Logout(int handle)
        {
            // No value comes back; a failure surfaces only as an exception from Invoke.
            this.Invoke("Logout", new object[] { handle });
        }
    }

    /// <summary>
    /// 加密锁登录信息：产品系列、密码、附加属性(如 DogTypeList=1,0)，登录后带回句柄
    /// </summary>
    [Serializable]
    [XmlType(Namespace = "http://tempuri.org/")]
    public class ProductInfoR3Ex
    {
        /// <summary>
        /// The members are public read/write properties so that XmlSerializer can write and read
        /// them.
        /// </summary>
        public string ProductSeries { get; set; }

        public string Password { get; set; }

        /// <summary>
        /// Free-form properties text such as DogTypeList=1,0, sent to the service unchanged.
        /// </summary>
        public string Properties { get; set; }

        /// <summary>
        /// Filled in by Login; the same number is then passed to SuperCheck and Logout.
        /// </summary>
        public int Handle { get; set; }
    }

    /// <summary>
    /// 服务返回的错误信息
    /// </summary>
    [Serializable]
    [XmlType(Namespace = "http://tempuri.org/")]
    public class ErrorInfo
    {
        /// <summary>
        /// Filled in by the service when Login fails, alongside the nonzero return value.
        /// </summary>
        public int ErrorCode { get; set; }

        public string ErrorMsg { get; set; }
    }

    /// <summary>
    /// Holds only what AsyncCompletedEventArgs takes, with no result value. The internal
    /// constructor limits creation to this assembly and those granted its internals.
    /// </summary>
    public class SuperCheckCompletedEventArgs : AsyncCompletedEventArgs
    {
        internal SuperCheckCompletedEventArgs(Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState)
        {
        }
    }

    /// <summary>
    /// Same shape as the SuperCheck event arguments: error, cancel flag and user state only.
    /// </summary>
    public class CheckUpvalidCompletedEventArgs : AsyncCompletedEventArgs
    {
        internal CheckUpvalidCompletedEventArgs(Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState)
        {
        }
    }

    /// <summary>
    /// Same shape as the other completed-event classes here, with no payload of its own.
    /// </summary>
    public class WriteBufferCompletedEventArgs : AsyncCompletedEventArgs
    {
        internal WriteBufferCompletedEventArgs(Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState)
        {
        }
    }

    /// <summary>
    /// Same shape as the other completed-event classes here, with no payload of its own.
    /// </summary>
    public class ReadBufferCompletedEventArgs : AsyncCompletedEventArgs
    {
        internal ReadBufferCompletedEventArgs(Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState)
        {
        }
    }

    /// <summary>
    /// Same shape as the other completed-event classes here, with no payload of its own.
    /// </summary>
    public class MethodNavigationCompletedEventArgs : AsyncCompletedEventArgs
    {
        internal MethodNavigationCompletedEventArgs(Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState)
        {
        }
    }
}
