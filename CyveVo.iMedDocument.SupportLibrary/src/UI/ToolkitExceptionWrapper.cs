/*
 * Turns an XML error response into typed exception data. The constructor reads the type attribute
 * of the first request element, classifies it through DetermineExceptionType, then reads
 * errorType. In the multiple-DAP case it then builds the DAP list and assignment level; otherwise
 * it takes the message text. Classification must run after _type is read and before the branch.
 * DapList stays null outside the multiple-DAP case, and Status returns an empty string.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using CyveVo.iMedDocument.SupportLibrary.Common.Enumerations;

namespace CyveVo.iMedDocument.SupportLibrary.UI
{
    public class ToolkitExceptionWrapper
    {
        private List<DapItem> _dapList;
        private ToolkitExceptionType _exceptionType;
        private string _message = string.Empty;
        private string _type = string.Empty;
        private string _errorType = string.Empty;
        private string _status = string.Empty;
        private string _dapAssignmentLevel = string.Empty;

        public ToolkitExceptionWrapper(XmlDocument pResponse)
        {
            // A response with no request element, or no type attribute on it, throws
            // NullReferenceException here. The same applies to errorType below.
            _type = pResponse.SelectSingleNode("//request").Attributes["type"].Value;
            DetermineExceptionType();

            _errorType = pResponse.SelectSingleNode("//request")
                .Attributes["errorType"].Value;
            
            if (_exceptionType == ToolkitExceptionType.MultipleDAPException)
            {
                InitializeDapList(pResponse);

                // The documentDAPList element must be present, but its dapAssignmentLevel
                // attribute is optional and becomes an empty string when absent.
                XmlNode assignmentLevel = pResponse.SelectSingleNode("//message/documentDAPList").Attributes["dapAssignmentLevel"];
                _dapAssignmentLevel = assignmentLevel == null ? string.Empty : assignmentLevel.Value;
            }
            else
            {
                // InnerText joins the text of all descendants of the first message element.
                _message = pResponse.SelectSingleNode("//message").InnerText;
            }
        }

        public List<DapItem> DapList
        {
            get { return _dapList; }
        }

        public string DapAssignmentLevel
        {
            get { return _dapAssignmentLevel;}
        }

        public string Message
        {
            get { return _message; }
        }

        public string Status
        {
            get { return _status; }
        }

        public string ErrorType
        {
            get { return _errorType; }
        }

        public ToolkitExceptionType ExceptionType
        {
            get { return _exceptionType; }
        }

        /// <summary>
        /// Makes one DapItem per documentActivityProfile element, in document order. Each must have
        /// category, specialty, name, description and parent children. A missing or non-numeric id
        /// attribute gives an empty or invalid string, which makes Convert.ToInt32 throw
        /// FormatException.
        /// </summary>
        private void InitializeDapList(XmlDocument pResponse)
        {
            _dapList = new List<DapItem>();
            
            XmlNodeList dapNodes = pResponse.SelectNodes("//documentActivityProfiles/documentActivityProfile");
            foreach (XmlElement node in dapNodes)
            {
                DapItem item = new DapItem();
                item.DapId = Convert.ToInt32(node.GetAttribute("id"));

                XmlElement categoryNode = (XmlElement) node.SelectSingleNode("category");
                item.CategoryId = Convert.ToInt32(categoryNode.GetAttribute("categoryId"));
                item.CategoryName = categoryNode.InnerText;

                XmlElement specialtyNode = (XmlElement) node.SelectSingleNode("specialty");
                item.SpecialtyId = Convert.ToInt32(specialtyNode.GetAttribute("specialtyId"));
                item.SpecialtyName = specialtyNode.InnerText;

                item.Name = node.SelectSingleNode("name").InnerText;
                item.Description = node.SelectSingleNode("description").InnerText;
                item.ParentName = node.SelectSingleNode("parent").InnerText;

                _dapList.Add(item);
            }
        }
        /// <summary>
        /// Matching is exact and case-sensitive. Any other type, for example "Save", becomes
        /// OtherError.
        /// </summary>
        private void DetermineExceptionType()
        {
            if(_type.Equals("GetDocument.MultipleDAPsApply"))
               _exceptionType = ToolkitExceptionType.MultipleDAPException;
            else if (_type.Equals("DAP Selection"))
                _exceptionType = ToolkitExceptionType.NoDAPException;
            else
                _exceptionType = ToolkitExceptionType.OtherError;
        }
    }
}
