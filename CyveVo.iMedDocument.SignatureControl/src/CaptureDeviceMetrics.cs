/*
 * Plain settable record of a detected capture device: its type, model number, LCD presence and 4x3
 * shape.
 */
namespace CyveVo.iMedDocument.SignatureControl.CaptureDevices
{
    public class CaptureDeviceMetrics
    {
        public CaptureDeviceTypeEnum CaptureDeviceType { get; set; }
        public string ModelNumber { get; set; }
        public bool HasLcd { get; set; }
        public bool Is4X3Device { get; set; }
    }
}
