#pragma warning disable 1591

namespace CyveVo.iMedDocument.SupportLibrary.PatientSearchWSProxy {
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
}

#pragma warning restore 1591
