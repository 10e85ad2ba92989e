#pragma warning disable 1591

namespace CyveVo.iMedDocument.SupportLibrary.PatientSearchWSProxy {
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="PatientSearchWSSoap", Namespace="http://tempuri.org/")]
    public partial class PatientSearchWS : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/LookupPatients", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string LookupPatients(string patientNameOrNumber, string providerName, string ageOrDOB, string gender, string facility, string practitioner) {
            object[] results = this.Invoke("LookupPatients", new object[] {
                        patientNameOrNumber,
                        providerName,
                        ageOrDOB,
                        gender,
                        facility,
                        practitioner});
            return ((string)(results[0]));
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    public delegate void GetDocumentsPendingSignatureCompletedEventHandler(object sender, GetDocumentsPendingSignatureCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    public delegate void EditPatientCompletedEventHandler(object sender, EditPatientCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    public delegate void GetDocumentsAsJsonCompletedEventHandler(object sender, GetDocumentsAsJsonCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    public delegate void GetBodySystemsAsJsonCompletedEventHandler(object sender, GetBodySystemsAsJsonCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    public delegate void GetFacilitiesCompletedEventHandler(object sender, GetFacilitiesCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    public delegate void CreateNewPatientCompletedEventHandler(object sender, CreateNewPatientCompletedEventArgs e);
    
    /// <remarks/>
    public partial class GetDocumentsPendingSignatureCompletedEventArgs : System.EventArgs {
    }
    
    /// <remarks/>
    public partial class EditPatientCompletedEventArgs : System.EventArgs {
    }
    
    /// <remarks/>
    public partial class GetDocumentsAsJsonCompletedEventArgs : System.EventArgs {
    }
    
    /// <remarks/>
    public partial class GetBodySystemsAsJsonCompletedEventArgs : System.EventArgs {
    }
    
    /// <remarks/>
    public partial class GetFacilitiesCompletedEventArgs : System.EventArgs {
    }
    
    /// <remarks/>
    public partial class CreateNewPatientCompletedEventArgs : System.EventArgs {
    }
}

#pragma warning restore 1591
