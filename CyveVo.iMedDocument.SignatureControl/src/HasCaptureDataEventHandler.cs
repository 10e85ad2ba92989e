namespace CyveVo.iMedDocument.SignatureControl.CaptureDevices
{
  /// <summary>
  /// Notifies the application whenever data is generated with the touch pen.
  /// </summary>
  public delegate void HasCaptureDataEventHandler();
}
