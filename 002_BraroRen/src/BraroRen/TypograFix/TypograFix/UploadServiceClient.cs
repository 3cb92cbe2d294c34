namespace BraroRen.TypograFix.TypograFix {
    using System.Diagnostics;
    using System.Runtime.Serialization;
    using System.ServiceModel;
    using System;

    [System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThrough()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public class UploadImageRequestBody
    {
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public byte[] bitmapData;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string key;

        public UploadImageRequestBody()
        {
        }

        public UploadImageRequestBody(byte[] bitmapData, string key)
        {
            this.bitmapData = bitmapData;
            this.key = key;
        }
    }

    [System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThrough()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class UploadImageRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="UploadImage", Namespace="http://tempuri.org/", Order=0)]
        public UploadImageRequestBody Body;

        public UploadImageRequest()
        {
        }

        public UploadImageRequest(UploadImageRequestBody Body)
        {
            this.Body = Body;
        }
    }

    [System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThrough()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public class UploadImageResponseBody
    {
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string UploadImageResult;

        public UploadImageResponseBody()
        {
        }

        public UploadImageResponseBody(string UploadImageResult)
        {
            this.UploadImageResult = UploadImageResult;
        }
    }

    [System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThrough()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class UploadImageResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="UploadImageResponse", Namespace="http://tempuri.org/", Order=0)]
        public UploadImageResponseBody Body;

        public UploadImageResponse()
        {
        }

        public UploadImageResponse(UploadImageResponseBody Body)
        {
            this.Body = Body;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="TypograFix.UploadServiceSoap")]
    public interface UploadServiceSoap
    {
        
        // CODEGEN: Generating message contract since the wrapper name (UploadImage) of message UploadImageRequest does not match the default value (UploadImageRequest)
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/UploadImage", ReplyAction="http://tempuri.org/UploadImageResponse")]
        UploadImageResponse UploadImage(UploadImageRequest request);
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public interface UploadServiceSoapChannel : UploadServiceSoap, System.ServiceModel.IClientChannel
    {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThrough()]
    public class UploadServiceSoapClient : System.ServiceModel.ClientBase<UploadServiceSoap>, UploadServiceSoap {
        
        public UploadServiceSoapClient() {
        }
        
        public UploadServiceSoapClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public UploadServiceSoapClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public UploadServiceSoapClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public UploadServiceSoapClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        UploadImageResponse UploadServiceSoap.UploadImage(UploadImageRequest request)
        {
            return base.Channel.UploadImage(request);
        }

        public string UploadImage(byte[] bitmapData, string key)
        {
            UploadImageRequest inValue = new UploadImageRequest();
            inValue.Body = new UploadImageRequestBody();
            inValue.Body.bitmapData = bitmapData;
            inValue.Body.key = key;
            UploadImageResponse retVal = ((UploadServiceSoap)(this)).UploadImage(inValue);
            return retVal.Body.UploadImageResult;
        }
    }
}
