namespace D9.BLL.DogService {
    using System.ServiceModel;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class ApiSoapClient : System.ServiceModel.ClientBase<ApiSoap>, ApiSoap {
        
        public ApiSoapClient() {
        }
        
        public ApiSoapClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public ApiSoapClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public ApiSoapClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public ApiSoapClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        HelloWorldResponse D9.BLL.DogService.ApiSoap.HelloWorld(HelloWorldRequest request) {
            return base.Channel.HelloWorld(request);
        }
        
        public string HelloWorld() {
            HelloWorldRequest inValue = new HelloWorldRequest();
            inValue.Body = new HelloWorldRequestBody();
            HelloWorldResponse retVal = ((ApiSoap)(this)).HelloWorld(inValue);
            return retVal.Body.HelloWorldResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetIPResponse D9.BLL.DogService.ApiSoap.GetIP(GetIPRequest request) {
            return base.Channel.GetIP(request);
        }
        
        public string GetIP() {
            GetIPRequest inValue = new GetIPRequest();
            inValue.Body = new GetIPRequestBody();
            GetIPResponse retVal = ((ApiSoap)(this)).GetIP(inValue);
            return retVal.Body.GetIPResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        PostDogStrResponse D9.BLL.DogService.ApiSoap.PostDogStr(PostDogStrRequest request) {
            return base.Channel.PostDogStr(request);
        }
        
        public bool PostDogStr(string paramStr) {
            PostDogStrRequest inValue = new PostDogStrRequest();
            inValue.Body = new PostDogStrRequestBody();
            inValue.Body.paramStr = paramStr;
            PostDogStrResponse retVal = ((ApiSoap)(this)).PostDogStr(inValue);
            return retVal.Body.PostDogStrResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetPKResponse D9.BLL.DogService.ApiSoap.GetPK(GetPKRequest request) {
            return base.Channel.GetPK(request);
        }
        
        public byte[] GetPK() {
            GetPKRequest inValue = new GetPKRequest();
            inValue.Body = new GetPKRequestBody();
            GetPKResponse retVal = ((ApiSoap)(this)).GetPK(inValue);
            return retVal.Body.GetPKResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        RegisterResponse D9.BLL.DogService.ApiSoap.Register(RegisterRequest request) {
            return base.Channel.Register(request);
        }
        
        public byte[] Register(byte[] source) {
            RegisterRequest inValue = new RegisterRequest();
            inValue.Body = new RegisterRequestBody();
            inValue.Body.source = source;
            RegisterResponse retVal = ((ApiSoap)(this)).Register(inValue);
            return retVal.Body.RegisterResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        CheckOperatorResponse D9.BLL.DogService.ApiSoap.CheckOperator(CheckOperatorRequest request) {
            return base.Channel.CheckOperator(request);
        }
        
        public byte[] CheckOperator(byte[] source) {
            CheckOperatorRequest inValue = new CheckOperatorRequest();
            inValue.Body = new CheckOperatorRequestBody();
            inValue.Body.source = source;
            CheckOperatorResponse retVal = ((ApiSoap)(this)).CheckOperator(inValue);
            return retVal.Body.CheckOperatorResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ValidationResponse D9.BLL.DogService.ApiSoap.Validation(ValidationRequest request) {
            return base.Channel.Validation(request);
        }
        
        public byte[] Validation(byte[] source) {
            ValidationRequest inValue = new ValidationRequest();
            inValue.Body = new ValidationRequestBody();
            inValue.Body.source = source;
            ValidationResponse retVal = ((ApiSoap)(this)).Validation(inValue);
            return retVal.Body.ValidationResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        NoneValidationResponse D9.BLL.DogService.ApiSoap.NoneValidation(NoneValidationRequest request) {
            return base.Channel.NoneValidation(request);
        }
        
        public byte[] NoneValidation(byte[] source) {
            NoneValidationRequest inValue = new NoneValidationRequest();
            inValue.Body = new NoneValidationRequestBody();
            inValue.Body.source = source;
            NoneValidationResponse retVal = ((ApiSoap)(this)).NoneValidation(inValue);
            return retVal.Body.NoneValidationResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetResponse D9.BLL.DogService.ApiSoap.Get(GetRequest request) {
            return base.Channel.Get(request);
        }
        
        public byte[] Get(byte[] source) {
            GetRequest inValue = new GetRequest();
            inValue.Body = new GetRequestBody();
            inValue.Body.source = source;
            GetResponse retVal = ((ApiSoap)(this)).Get(inValue);
            return retVal.Body.GetResult;
        }
    }
}
