/*
 * Collects what a request needs: named parameters, content parameters (kept apart by whether they
 * use CData), an output format and an integer request type. Every way of adding or setting a
 * parameter also records its name in _parameterKeyList, which is what HasParameter checks.
 * Assigning Parameters replaces the collection and rebuilds that list from its keys.
 * ParseOutputFormat turns a format name into the OutputFormat value, and RequestTypeString maps
 * the request type to a RequestActionType name.
 */
using System;
using System.Collections.Specialized;
using System.Collections.Generic;

using static CyveVo.iMedDocument.SupportLibrary.Communication.Enums;

namespace CyveVo.iMedDocument.SupportLibrary.Communication
{
    public class RequestDetail
    {
        private NameValueCollection _requestParameters = new NameValueCollection();
        private Dictionary<string, string> _requestContentParametersCData = new Dictionary<string, string>();
        private Dictionary<String, String> _requestContentParameters = new Dictionary<string, string>();
        private OutputFormat _outputFormat;
        /// <summary>
        /// -1 means no request type was given. The parameterless constructor leaves it at -1.
        /// </summary>
        private int _requestType = -1;
        private bool _isActiveXRequest = false;

        /// <summary>
        /// Shared by query parameters and both content dictionaries, so HasParameter can't tell
        /// which store holds a name. Names are only ever added, except when the Parameters setter
        /// rebuilds the list.
        /// </summary>
        private List<String> _parameterKeyList = new List<String>();

        public RequestDetail(int requestType)
        {
            _requestType = requestType;
        }

        public RequestDetail()
        {
            
        }

        public NameValueCollection Parameters
        {
            get { return _requestParameters; }
            set
            {
                _requestParameters = value;
                // Resets the key list from the new collection's keys. Keys added later by calling
                // Add on the collection from the getter don't reach the list, so HasParameter
                // won't see them.
                InitializeParameterList(_requestParameters);
            }
        }

        public Dictionary<string, string> ContentParametersCData
        {
            get { return _requestContentParametersCData; }
        }

        public Dictionary<string, string> ContentParameters
        {
            get { return _requestContentParameters; }
        }

        public Int32 RequestType
        {
            get { return _requestType; }
        }

        public OutputFormat OutputFormat
        {
            get { return _outputFormat; }
            set { _outputFormat = value; }
        }

        public Boolean IsActiveXRequest
        {
            get { return _isActiveXRequest; }
            set { _isActiveXRequest = value; }
        }

        public String RequestTypeString
        {
            // Enum.GetName returns null when no RequestActionType member has this value, for
            // example -1 unless the enum defines it.
            get { return Enum.GetName(typeof(RequestActionType), _requestType); }
        }

        public void AddParameter(String pParameterName, String pParameterValue)
        {
            // NameValueCollection.Add keeps the earlier value for an existing name, so repeated
            // names end up with several values. SetParameter replaces instead.
            _requestParameters.Add(pParameterName, pParameterValue);
            AddParameterKey(pParameterName);
        }

        public void AddRequestContentParameter(String pParameterName, String pParameterValue, Boolean pUseCData)
        {
            // Upserts into one dictionary depending on pUseCData. The same name added once with
            // CData and once without is kept in both dictionaries.
            if(pUseCData)
            {
                if(_requestContentParametersCData.ContainsKey(pParameterName))
                {
                    _requestContentParametersCData[pParameterName] = pParameterValue;
                }
                else
                {
                    _requestContentParametersCData.Add(pParameterName, pParameterValue);
                }
            }
            else 
            {
                if(_requestContentParameters.ContainsKey(pParameterName))
                {
                    _requestContentParameters[pParameterName] = pParameterValue;
                }
                else
                {
                    _requestContentParameters.Add(pParameterName, pParameterValue);
                }
            }

            AddParameterKey(pParameterName);
        }

        public void SetParameter(String pParameterName, String pParameterValue)
        {
            _requestParameters[pParameterName] = pParameterValue;
            AddParameterKey(pParameterName);
        }

        /// <summary>
        /// Adds a parameter key to the key list.
        /// </summary>
        private void AddParameterKey(String pParameterName)
        {
            if (!_parameterKeyList.Contains(pParameterName))
            {
                _parameterKeyList.Add(pParameterName);
            }
        }

        public void ParseOutputFormat(String pOutputFormat)
        {
            OutputFormat outputFormat = OutputFormat.Xml;
            // The comparison is case-insensitive ("PDF" and "pdf" both give PDF). A null argument
            // throws before the switch.
            switch (pOutputFormat.ToLower())
            {
                case "xml":
                    outputFormat = OutputFormat.Xml;
                    break;
                case "html":
                    outputFormat = OutputFormat.Html;
                    break;
                case "pdf":
                    outputFormat = OutputFormat.PDF;
                    break;
                case "json":
                    outputFormat = OutputFormat.JSON;
                    break;
                default:
                    // An unknown name throws and leaves the current _outputFormat unchanged,
                    // because the field is only assigned after the switch.
                    throw new Exception("Unknown output format: " + pOutputFormat);
            }

            _outputFormat = outputFormat;
        }

        private void InitializeParameterList(NameValueCollection pRequestParams)
        {
            //Clean up list
            _parameterKeyList.Clear();

            String[] keys = pRequestParams.AllKeys;
            foreach (String key in keys)
            {
                _parameterKeyList.Add(key);
            }
        }

        public Boolean HasParameter(String pParameterName)
        {
            // List.Contains is a case-sensitive comparison, while NameValueCollection looks names
            // up case-insensitively. So "Id" and "id" are treated as different names here.
            return _parameterKeyList.Contains(pParameterName);
        }
    }
}
