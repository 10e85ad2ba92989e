/*
 * Defines a form field for signatures, layered on ToolkitField, which holds what is captured with
 * a signature: the image, method, timestamp, witness details and electronic-signature data. The
 * kind of signature is not stored here but derived from the inherited numeric type. The image
 * setter also writes into the base class's per-locale values, so it depends on those locale keys
 * already existing. Completion is decided by whether a timestamp is present, and Clear chains to
 * the base reset before wiping the signature-specific state.
 */
namespace CyveVo.iMedDocument.SupportLibrary.UI {

    /// <summary>
    /// The constructor sets the inherited _isSignatureField flag, so code holding only a
    /// ToolkitField can tell this subclass apart through IsSignatureField.
    /// </summary>
    public class SignatureField : ToolkitField {
        public enum SignatureFieldType {
            None = 0,
            Generic = 1,
            Patient = 2,
            Witness = 3,
            WitnessAddress = 4
        }

        public enum SignatureMethodType {
            None = 0,
            SignatureCapture = 1,
            Electronic = 2,
            ScannedDocument = 3
        }

        private long _uncompressedSize;
        /// <summary>
        /// Starts at None (0) until assigned, which SignatureMethodString reports as "none".
        /// </summary>
        private SignatureMethodType _signatureMethod;
        private string _valueDestinationXPath = string.Empty;
        private string _filename = string.Empty;
        private string _base64Image = string.Empty;
        private string _witnessName = string.Empty;
        private string _witnessAddress = string.Empty;
        private string _witnessCity = string.Empty;
        private string _signatureTimestamp = string.Empty;
        private string _eSignProviderId = string.Empty;
        private string _eSignVerification = string.Empty;
        private string _signerName = string.Empty;
        private string _signerExternalId = string.Empty;

        public SignatureField() {
            _isSignatureField = true;
        }

        [XmlSerialization(NodeType.Attribute, "values/value", "valueDestinationXPath", true)]
        [JSONSerialization("valueDestinationXPath")]
        public string ValueDestinationXPath {
            get => _valueDestinationXPath;
            set => _valueDestinationXPath = value;
        }

        [XmlSerialization(NodeType.Attribute, "values/value", "uncompressedSize", true)]
        [JSONSerialization("uncompressedSize", "", false, true)]
        public long UncompressedSize {
            get => _uncompressedSize;
            set => _uncompressedSize = value;
        }

        [JSONSerialization("signerExternalId")]
        [XmlSerialization(NodeType.Rule, ".", "signerExternalId", true)]
        public string SignerExternalId {
            get => _signerExternalId;
            set => _signerExternalId = value;
        }

        [XmlSerialization(NodeType.Attribute, "values/value", "filename", true)]
        [JSONSerialization("fileName")]
        public string Filename {
            get => _filename;
            set => _filename = value;
        }

        /// <summary>
        /// Keeps the image here and also pushes the same string into every locale already present
        /// in Values through the base SetValue(string). When Values has no keys, the image is kept
        /// only in this field and Values stays empty.
        /// </summary>
        public string Base64EncodedImage {
            get => _base64Image;
            set {
                _base64Image = value;
                SetValue(_base64Image);
            }
        }

        [XmlSerialization(NodeType.Rule, ".", "witnessName", true)]
        [JSONSerialization("witnessName")]
        public string WitnessName {
            get => _witnessName;
            set => _witnessName = value;
        }

        [XmlSerialization(NodeType.Rule, ".", "witnessAddress", true)]
        [JSONSerialization("witnessAddress")]
        public string WitnessAddress {
            get => _witnessAddress;
            set => _witnessAddress = value;
        }

        [JSONSerialization("witnessCity")]
        [XmlSerialization(NodeType.Rule, ".", "witnessCity", true)]
        public string WitnessCity {
            get => _witnessCity;
            set => _witnessCity = value;
        }

        [JSONSerialization("signatureTimestamp")]
        [XmlSerialization(NodeType.Rule, ".", "signatureTimestamp", true)]
        public string SignatureTimestamp {
            get => _signatureTimestamp;
            set => _signatureTimestamp = value;
        }

        [XmlSerialization(NodeType.Rule, ".", "eSignatureVerification", true, true)]
        [JSONSerialization("eSignVerification")]
        public string ESignatureVerification {
            get => _eSignVerification;
            set => _eSignVerification = value;
        }

        [XmlSerialization(NodeType.Attribute, "./eSignatureVerification", "providerId", true)]
        [JSONSerialization("providerId")]
        public string ESignatureProviderId {
            get => _eSignProviderId;
            set => _eSignProviderId = value;
        }

        [JSONSerialization("signerName")]
        [XmlSerialization(NodeType.Rule, ".", "signerName", true, true)]
        public string SignerName {
            get => _signerName;
            set => _signerName = value;
        }

        /// <summary>
        /// Derived on each read from the inherited _type. For example, a Type of 17
        /// (SIGNATUREPATIENT) gives Patient, and a non-signature type such as 2 (TEXTBOX) falls to
        /// None.
        /// </summary>
        public SignatureFieldType SignatureType {
            get {
                switch (_type) {
                    case (int)ToolkitField.FieldTypes.SIGNATURE:
                        return SignatureFieldType.Generic;
                    case (int)ToolkitField.FieldTypes.SIGNATUREPATIENT:
                        return SignatureFieldType.Patient;
                    case (int)ToolkitField.FieldTypes.SIGNATUREWITNESS:
                        return SignatureFieldType.Witness;
                    case (int)ToolkitField.FieldTypes.SIGNATUREWITNESS_ADDRESS:
                        return SignatureFieldType.WitnessAddress;
                    default:
                        return SignatureFieldType.None;
                }
            }
        }

        public SignatureMethodType SignatureMethod {
            get => _signatureMethod;
            set => _signatureMethod = value;
        }

        /// <summary>
        /// Read-only mapping of the method to a lowercase word. For example, SignatureCapture gives
        /// "pen", and None or any value outside the three listed cases gives "none".
        /// </summary>
        [JSONSerialization("signatureMethod")]
        [XmlSerialization(NodeType.Attribute, ".", "signatureMethod", true, true)]
        public string SignatureMethodString {
            get {
                if (_signatureMethod == SignatureMethodType.Electronic) {
                    return "electronic";
                }

                if (_signatureMethod == SignatureMethodType.SignatureCapture) {
                    return "pen";
                }

                if (_signatureMethod == SignatureMethodType.ScannedDocument) {
                    return "scan";
                }

                return "none";
            }
        }

        /// <summary>
        /// This hides the base method rather than overriding it, so a call through a
        /// ToolkitField-typed reference runs the base version instead. It can only turn _complete
        /// on, once a timestamp is present, and never resets it to false. Unlike the base check, it
        /// ignores values and list items.
        /// </summary>
        public new void CheckForComplete() {
            if (!_complete) {
                if (!string.IsNullOrEmpty(_signatureTimestamp)) {
                    _complete = true;
                }
            }
        }

        /// <summary>
        /// base.Clear runs first: it blanks each locale's value while keeping the keys, and sets
        /// _complete to false. After that, the signature-specific state is reset, with the method
        /// back to None and the size to 0.
        /// </summary>
        public override void Clear() {
            base.Clear();
            _signatureMethod = SignatureMethodType.None;
            _signatureTimestamp = string.Empty;
            _witnessAddress = string.Empty;
            _witnessName = string.Empty;
            _witnessCity = string.Empty;
            _filename = string.Empty;
            _base64Image = string.Empty;
            _eSignProviderId = string.Empty;
            _eSignVerification = string.Empty;
            _uncompressedSize = 0;
        }
    }
}
