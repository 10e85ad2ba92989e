/*
 * Holds one provider's names, identifiers, metadata string and e-signature flag in settable
 * properties. Every string starts empty rather than null. AllowESign starts true. Formatting the
 * object as text gives its DisplayName.
 */
using System;

namespace CyveVo.iMedDocument.SupportLibrary.Communication
{
    public class ProviderItem : IProviderItem
    {
        private String _searchName = string.Empty;
        private String _displayName = string.Empty;
        private String _id = string.Empty;
        private String _dictationId = string.Empty;
        private String _metadata = string.Empty;
        /// <summary>
        /// E-signing is allowed unless a caller turns it off.
        /// </summary>
        private Boolean _allowESign = true;
        private String _externalId = string.Empty;
        
        public ProviderItem()
        {
        }

        public String SearchName
        {
            get { return _searchName; }
            set { _searchName = value;  }
        }

        public String DisplayName
        {
            get { return _displayName; }
            set { _displayName = value;  }
        }

        public String Id
        {
            get { return _id; }
            set { _id = value; }
        }

        public String DictationId
        {
            get { return _dictationId; }
            set { _dictationId = value; }
        }

        public String MetadataString
        {
            get { return _metadata; }
            set { _metadata = value;  }
        }

        public Boolean AllowESign
        {
            get { return _allowESign; }
            set { _allowESign = value; }
        }

        public String ExternalId
        {
            get { return _externalId; }
            set { _externalId = value; }
        }

        /// <summary>
        /// List controls and string formatting that fall back to ToString show the display name,
        /// not the search name or ID.
        /// </summary>
        public override string ToString()
        {
            return _displayName;
        }
    }
}
