/*
 * Immutable event data for a change to a specialty list item: the constructor stores the change
 * type, view id, name, key, parent key and original key, and each property returns its value
 * unchanged. ViewType is not stored; it is worked out from the view id string on every read.
 */
using System;

using CyveVo.iMedDocument.SupportLibrary.Common.Enumerations;

namespace CyveVo.iMedDocument.SupportLibrary.UI
{
    public class SpecialtyListChangedEventArgs : EventArgs
    {
        private readonly SpecialtyListItemChangeTypes _changeType;
        private readonly string _viewId;
        private readonly string _name;
        private readonly string _key;
        private readonly string _parentKey;
        private readonly string _originalKey;

        public SpecialtyListChangedEventArgs(SpecialtyListItemChangeTypes pChangeType, string pViewId, string pName, string pKey, 
            string pParentKey, string pOriginalKey)
        {
            _changeType = pChangeType;
            _viewId = pViewId;
            _name = pName;
            _key = pKey;
            _parentKey = pParentKey;
            _originalKey = pOriginalKey;
        }

        public SpecialtyListItemChangeTypes ChangeType
        {
            get { return _changeType;}
        }

        public string ViewId
        {
            get { return _viewId;}
        }

        public string Name
        {
            get { return _name;}
        }

        public string Key
        {
            get { return _key;}
        }

        public string ParentKey
        {
            get { return _parentKey;}
        }

        public string OriginalKey
        {
            get { return _originalKey;}
        }

        /// <summary>
        /// Convert.ToInt16 throws for a view id that is not numeric or is outside the Int16 range,
        /// and gives 0 for null. A view id of "3" becomes ViewType value 3. Enum.ToObject does not
        /// check that the number is a defined member.
        /// </summary>
        public ViewType ViewType
        {
            get { return (ViewType)Enum.ToObject(typeof (ViewType), Convert.ToInt16(_viewId)); }
        }
    }
}
