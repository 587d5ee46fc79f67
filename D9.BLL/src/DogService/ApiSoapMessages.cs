/*
 * Message and body types for the ApiSoap service operations, one request and one response pair per
 * operation. Every message is unwrapped, so its single body member becomes the SOAP body element
 * itself. That element is named after the operation in a request and after the operation plus
 * Response in a reply. The body classes are data contracts in the shared namespace, and each holds
 * the operation's one parameter or result. Byte arrays travel base64-encoded under the data
 * contract serializer.
 */
namespace D9.BLL.DogService
{
    using System.Runtime.Serialization;
    using System.ServiceModel;

    // 服务接口 ApiSoap 各操作的请求和应答消息（SOAP 文档格式：消息体是 tempuri.org 命名空间下的同名元素）

    [MessageContract(IsWrapped = false)]
    public class HelloWorldRequest
    {
        /// <summary>
        /// With IsWrapped false, the body member is written directly as the HelloWorld element,
        /// with no extra wrapper around it.
        /// </summary>
        [MessageBodyMember(Name = "HelloWorld", Namespace = "http://tempuri.org/", Order = 0)]
        public HelloWorldRequestBody Body;
    }

    /// <summary>
    /// An empty body means HelloWorld takes no parameters, so its element is sent with no children.
    /// </summary>
    [DataContract(Namespace = "http://tempuri.org/")]
    public class HelloWorldRequestBody
    {
    }

    [MessageContract(IsWrapped = false)]
    public class HelloWorldResponse
    {
        /// <summary>
        /// The reply element name must be the operation name plus Response, or the body is not
        /// matched when reading.
        /// </summary>
        [MessageBodyMember(Name = "HelloWorldResponse", Namespace = "http://tempuri.org/", Order = 0)]
        public HelloWorldResponseBody Body;
    }

    [DataContract(Namespace = "http://tempuri.org/")]
    public class HelloWorldResponseBody
    {
        /// <summary>
        /// EmitDefaultValue false drops the element when the result is null, so the reader sees it
        /// as absent rather than empty text.
        /// </summary>
        [DataMember(EmitDefaultValue = false, Order = 0)]
        public string HelloWorldResult;
    }

    [MessageContract(IsWrapped = false)]
    public class GetIPRequest
    {
        [MessageBodyMember(Name = "GetIP", Namespace = "http://tempuri.org/", Order = 0)]
        public GetIPRequestBody Body;
    }

    /// <summary>
    /// Like HelloWorld, GetIP sends an empty parameter element.
    /// </summary>
    [DataContract(Namespace = "http://tempuri.org/")]
    public class GetIPRequestBody
    {
    }

    [MessageContract(IsWrapped = false)]
    public class GetIPResponse
    {
        [MessageBodyMember(Name = "GetIPResponse", Namespace = "http://tempuri.org/", Order = 0)]
        public GetIPResponseBody Body;
    }

    [DataContract(Namespace = "http://tempuri.org/")]
    public class GetIPResponseBody
    {
        /// <summary>
        /// A null GetIPResult is left out of the reply.
        /// </summary>
        [DataMember(EmitDefaultValue = false, Order = 0)]
        public string GetIPResult;
    }

    [MessageContract(IsWrapped = false)]
    public class PostDogStrRequest
    {
        [MessageBodyMember(Name = "PostDogStr", Namespace = "http://tempuri.org/", Order = 0)]
        public PostDogStrRequestBody Body;
    }

    [DataContract(Namespace = "http://tempuri.org/")]
    public class PostDogStrRequestBody
    {
        /// <summary>
        /// paramStr is the operation's only parameter, and its name must match the element name the
        /// server expects exactly, casing included.
        /// </summary>
        [DataMember(EmitDefaultValue = false, Order = 0)]
        public string paramStr;
    }

    [MessageContract(IsWrapped = false)]
    public class PostDogStrResponse
    {
        [MessageBodyMember(Name = "PostDogStrResponse", Namespace = "http://tempuri.org/", Order = 0)]
        public PostDogStrResponseBody Body;
    }

    [DataContract(Namespace = "http://tempuri.org/")]
    public class PostDogStrResponseBody
    {
        /// <summary>
        /// EmitDefaultValue is true here, so a false result is still written out instead of being
        /// dropped as the default value.
        /// </summary>
        [DataMember(EmitDefaultValue = true, Order = 0)]
        public bool PostDogStrResult;
    }

    [MessageContract(IsWrapped = false)]
    public class GetPKRequest
    {
        [MessageBodyMember(Name = "GetPK", Namespace = "http://tempuri.org/", Order = 0)]
        public GetPKRequestBody Body;
    }

    /// <summary>
    /// GetPK takes no parameters and returns bytes.
    /// </summary>
    [DataContract(Namespace = "http://tempuri.org/")]
    public class GetPKRequestBody
    {
    }

    [MessageContract(IsWrapped = false)]
    public class GetPKResponse
    {
        [MessageBodyMember(Name = "GetPKResponse", Namespace = "http://tempuri.org/", Order = 0)]
        public GetPKResponseBody Body;
    }

    [DataContract(Namespace = "http://tempuri.org/")]
    public class GetPKResponseBody
    {
        /// <summary>
        /// The result arrives as base64 text and is decoded into the array; a null array is left
        /// out.
        /// </summary>
        [DataMember(EmitDefaultValue = false, Order = 0)]
        public byte[] GetPKResult;
    }

    [MessageContract(IsWrapped = false)]
    public class RegisterRequest
    {
        [MessageBodyMember(Name = "Register", Namespace = "http://tempuri.org/", Order = 0)]
        public RegisterRequestBody Body;
    }

    [DataContract(Namespace = "http://tempuri.org/")]
    public class RegisterRequestBody
    {
        /// <summary>
        /// Register's only input is a byte array named source, which is base64-encoded on the wire.
        /// </summary>
        [DataMember(EmitDefaultValue = false, Order = 0)]
        public byte[] source;
    }

    [MessageContract(IsWrapped = false)]
    public class RegisterResponse
    {
        [MessageBodyMember(Name = "RegisterResponse", Namespace = "http://tempuri.org/", Order = 0)]
        public RegisterResponseBody Body;
    }

    [DataContract(Namespace = "http://tempuri.org/")]
    public class RegisterResponseBody
    {
        /// <summary>
        /// When the reply leaves this element out, RegisterResult stays null on the reading side.
        /// </summary>
        [DataMember(EmitDefaultValue = false, Order = 0)]
        public byte[] RegisterResult;
    }

    [MessageContract(IsWrapped = false)]
    public class CheckOperatorRequest
    {
        [MessageBodyMember(Name = "CheckOperator", Namespace = "http://tempuri.org/", Order = 0)]
        public CheckOperatorRequestBody Body;
    }

    [DataContract(Namespace = "http://tempuri.org/")]
    public class CheckOperatorRequestBody
    {
        /// <summary>
        /// CheckOperator, Validation, NoneValidation and Get all share this shape: one source byte
        /// array in and one byte array result out.
        /// </summary>
        [DataMember(EmitDefaultValue = false, Order = 0)]
        public byte[] source;
    }

    [MessageContract(IsWrapped = false)]
    public class CheckOperatorResponse
    {
        [MessageBodyMember(Name = "CheckOperatorResponse", Namespace = "http://tempuri.org/", Order = 0)]
        public CheckOperatorResponseBody Body;
    }

    [DataContract(Namespace = "http://tempuri.org/")]
    public class CheckOperatorResponseBody
    {
        [DataMember(EmitDefaultValue = false, Order = 0)]
        public byte[] CheckOperatorResult;
    }

    [MessageContract(IsWrapped = false)]
    public class ValidationRequest
    {
        /// <summary>
        /// The element name Validation must match the operation the server expects, and its reply
        /// uses ValidationResponse.
        /// </summary>
        [MessageBodyMember(Name = "Validation", Namespace = "http://tempuri.org/", Order = 0)]
        public ValidationRequestBody Body;
    }

    [DataContract(Namespace = "http://tempuri.org/")]
    public class ValidationRequestBody
    {
        [DataMember(EmitDefaultValue = false, Order = 0)]
        public byte[] source;
    }

    [MessageContract(IsWrapped = false)]
    public class ValidationResponse
    {
        [MessageBodyMember(Name = "ValidationResponse", Namespace = "http://tempuri.org/", Order = 0)]
        public ValidationResponseBody Body;
    }

    [DataContract(Namespace = "http://tempuri.org/")]
    public class ValidationResponseBody
    {
        [DataMember(EmitDefaultValue = false, Order = 0)]
        public byte[] ValidationResult;
    }

    [MessageContract(IsWrapped = false)]
    public class NoneValidationRequest
    {
        /// <summary>
        /// NoneValidation is a separate operation from Validation with the same message shape.
        /// </summary>
        [MessageBodyMember(Name = "NoneValidation", Namespace = "http://tempuri.org/", Order = 0)]
        public NoneValidationRequestBody Body;
    }

    [DataContract(Namespace = "http://tempuri.org/")]
    public class NoneValidationRequestBody
    {
        [DataMember(EmitDefaultValue = false, Order = 0)]
        public byte[] source;
    }

    [MessageContract(IsWrapped = false)]
    public class NoneValidationResponse
    {
        [MessageBodyMember(Name = "NoneValidationResponse", Namespace = "http://tempuri.org/", Order = 0)]
        public NoneValidationResponseBody Body;
    }

    [DataContract(Namespace = "http://tempuri.org/")]
    public class NoneValidationResponseBody
    {
        [DataMember(EmitDefaultValue = false, Order = 0)]
        public byte[] NoneValidationResult;
    }

    [MessageContract(IsWrapped = false)]
    public class GetRequest
    {
        /// <summary>
        /// Get follows the same unwrapped pattern, with the Get element in the request and
        /// GetResponse in the reply.
        /// </summary>
        [MessageBodyMember(Name = "Get", Namespace = "http://tempuri.org/", Order = 0)]
        public GetRequestBody Body;
    }

    [DataContract(Namespace = "http://tempuri.org/")]
    public class GetRequestBody
    {
        [DataMember(EmitDefaultValue = false, Order = 0)]
        public byte[] source;
    }

    [MessageContract(IsWrapped = false)]
    public class GetResponse
    {
        [MessageBodyMember(Name = "GetResponse", Namespace = "http://tempuri.org/", Order = 0)]
        public GetResponseBody Body;
    }

    [DataContract(Namespace = "http://tempuri.org/")]
    public class GetResponseBody
    {
        /// <summary>
        /// With Order 0 as the only member, GetResult is the sole child of GetResponse, and it is
        /// omitted when null.
        /// </summary>
        [DataMember(EmitDefaultValue = false, Order = 0)]
        public byte[] GetResult;
    }
}
