using System;
using System.Web.Services;
using System.Web.Script.Serialization;
using Galbenia;
using Galbenia.Web.Script;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace D9.BLL.DogService
{
    [System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [ServiceContract(ConfigurationName = "DogService.ApiSoap")]
    public interface ApiSoap
    {
        
        [OperationContract(Action = "http://tempuri.org/HelloWorld", ReplyAction = "*")]
        HelloWorldResponse HelloWorld(HelloWorldRequest request);


        [OperationContract(Action = "http://tempuri.org/GetIP", ReplyAction = "*")]
        GetIPResponse GetIP(GetIPRequest request);
        /// <summary>
        /// 验证加密狗是否可用
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [OperationContract(Action = "http://tempuri.org/PostDogStr", ReplyAction = "*")]
        PostDogStrResponse PostDogStr(PostDogStrRequest request);
        [OperationContract(Action = "http://tempuri.org/GetPK", ReplyAction = "*")]
        GetPKResponse GetPK(GetPKRequest request);




        /// <summary>
        /// 客户端注册
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [OperationContract(Action = "http://tempuri.org/Register", ReplyAction = "*")]
        RegisterResponse Register(RegisterRequest request);


        [OperationContract(Action = "http://tempuri.org/CheckOperator", ReplyAction = "*")]
        CheckOperatorResponse CheckOperator(CheckOperatorRequest request);

        [OperationContract(Action = "http://tempuri.org/Validation", ReplyAction = "*")]
        ValidationResponse Validation(ValidationRequest request);

        /// <summary>
        /// 服务器端不需验证的消息处理
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [OperationContract(Action = "http://tempuri.org/NoneValidation", ReplyAction = "*")]
        NoneValidationResponse NoneValidation(NoneValidationRequest request);


        [OperationContract(Action = "http://tempuri.org/Get", ReplyAction = "*")]
        GetResponse Get(GetRequest request);
    }
}
