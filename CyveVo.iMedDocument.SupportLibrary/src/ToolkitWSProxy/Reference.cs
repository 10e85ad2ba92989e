#pragma warning disable 1591

namespace CyveVo.iMedDocument.SupportLibrary.ToolkitWSProxy {
    
    /// <summary>
    /// Client proxy of the toolkit server's web service; each call carries one iMedToolkitRequest
    /// element.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="ToolkitCommanderSoap", Namespace="http://tempuri.org/")]
    public partial class ToolkitCommander : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback GetByteArrayResponseForRequestOperationCompleted;
        
        /// <remarks/>
        public event GetByteArrayResponseForRequestCompletedEventHandler GetByteArrayResponseForRequestCompleted;
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetStringResponseForRequest", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetStringResponseForRequest(System.Xml.XmlElement request) {
            object[] results = this.Invoke("GetStringResponseForRequest", new object[] {
                        request});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetByteArrayResponseForRequest", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")]
        public byte[] GetByteArrayResponseForRequest(System.Xml.XmlElement request) {
            object[] results = this.Invoke("GetByteArrayResponseForRequest", new object[] {
                        request});
            return ((byte[])(results[0]));
        }
        
        /// <remarks/>
        public void GetByteArrayResponseForRequestAsync(System.Xml.XmlElement request, object userState) {
            if ((this.GetByteArrayResponseForRequestOperationCompleted == null)) {
                this.GetByteArrayResponseForRequestOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetByteArrayResponseForRequestOperationCompleted);
            }
            this.InvokeAsync("GetByteArrayResponseForRequest", new object[] {
                        request}, this.GetByteArrayResponseForRequestOperationCompleted, userState);
        }
        
        private void OnGetByteArrayResponseForRequestOperationCompleted(object arg) {
            if ((this.GetByteArrayResponseForRequestCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetByteArrayResponseForRequestCompleted(this, new GetByteArrayResponseForRequestCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    public delegate void GetByteArrayResponseForRequestCompletedEventHandler(object sender, GetByteArrayResponseForRequestCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class GetByteArrayResponseForRequestCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal GetByteArrayResponseForRequestCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public byte[] Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((byte[])(this.results[0]));
            }
        }
    }
}

#pragma warning restore 1591
