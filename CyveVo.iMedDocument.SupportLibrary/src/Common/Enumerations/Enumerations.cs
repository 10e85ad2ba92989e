namespace CyveVo.iMedDocument.SupportLibrary.Common.Enumerations
{
    /// <summary>
    /// Category ids of a patient's own documents; they are compared with the category ids that
    /// travel in requests and replies.
    /// </summary>
    public enum PatientDocumentCategory
    {
        Complete,
        Incomplete
    }

    /// <summary>
    /// Sent as offlineRequestType by integer value.
    /// </summary>
    public enum UploadOfflineRequestType
    {
        ServerStatus,
        UploadOfflineDocument,
        UploadPatientInfo
    }

    public enum ToolkitExceptionType
    {
        MultipleDAPException,
        NoDAPException,
        OtherError
    }

    public enum SpecialtyListItemChangeTypes
    {
    }

    public enum ViewType
    {
    }
}
