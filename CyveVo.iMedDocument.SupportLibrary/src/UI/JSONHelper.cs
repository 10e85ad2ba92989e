using System;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using log4net;

namespace CyveVo.iMedDocument.SupportLibrary.UI
{
    /// <summary>
    /// This class containts common methods that are commonly used when constructin various objects from
    /// their JSON object representation 
    /// </summary>
    public class JSONHelper
    {
        // Initialize the static ILog instance with the current type
        private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// This method is a helper method for getting int values off of a JavaScriptObject instance.
        /// 
        /// If an exception is encountered whilst attempting to convert the value, or the named object does not exist on the javascript
        /// object then the default value (last parameter) is returned.
        /// </summary>
        /// <param name="pObject">The JavaScriptObject that will be queried for the value</param>
        /// <param name="pName">The name of the value </param>
        /// <param name="pDefaultValue">The default value that will be returned if the value can't be converted or if the named object does not exist</param>
        /// <returns></returns>
        public static int GetIntValue(JavaScriptObject pObject, string pName, int pDefaultValue)
        {
            // The -1 is always overwritten, either by the converted value or by the default.
            int retVal = -1;
            if (pObject.ContainsKey(pName))
            {
                try
                {
                    // Convert.ToInt32 turns a JSON null into 0 instead of the default, and it
                    // accepts numeric strings such as "5".
                    retVal = Convert.ToInt32(pObject[pName]);
                }
                catch (Exception e)
                {
                    retVal = pDefaultValue;
                    _log.Warn("The value for: " + pName + " cannot be converted to an int.  Value read from attribute was: " + Convert.ToString(pObject[pName]), e);
                    _log.Warn("Default value was used.");
                }
            }
            else
            {
                retVal = pDefaultValue;
            }

            return retVal;
        }

        /// <summary>
        /// This method is a helper method for getting bool values off of a JavaScriptObject instance.
        /// 
        /// If an exception is encountered whilst attempting to convert the value, or the named object does not exist on the javascript object, 
        /// then the default value (last paramater) is returned.
        /// </summary>
        /// <param name="pObject">The JavaScriptObject that will be queried for the value</param>
        /// <param name="pName">The name of the value </param>
        /// <param name="pDefault">The default value that will be returned if the value can't be converted or if the named object does not exist</param>
        /// <returns></returns>
        public static bool GetBoolValue(JavaScriptObject pObject, string pName, bool pDefault)
        {
            bool retVal = false;

            if (pObject.ContainsKey(pName))
            {
                try
                {
                    // A direct cast is used, so the strings "true" and "false" fall back to the
                    // default, while a JSON null throws and also falls back.
                    retVal = (bool)pObject[pName];
                }
                catch (Exception e)
                {
                    retVal = pDefault;
                    _log.Warn("Cannot convert value " + pObject[pName] + " for property: " + pName + " to bool value.", e);
                    _log.Warn("Default value was used.");
                }
            }
            else
            {
                retVal = pDefault;
            }

            return retVal;
        }

        /// <summary>
        /// This method is a helper method for getting string values off of a JavaScriptObject instance.
        /// 
        /// If the object does not contain the key an empty string is returned.
        /// </summary>
        /// <param name="pObject">The JavaScriptObject that is being queried</param>
        /// <param name="pName">The name of the value that will be returned</param>
        /// <returns></returns>
        public static string GetStringValue(JavaScriptObject pObject, string pName)
        {
            string retVal = string.Empty;

            if (pObject.ContainsKey(pName))
            {
                // A present value that is not a string throws InvalidCastException here; it is not
                // caught. A JSON null becomes null.
                retVal = (string)pObject[pName];
            }

            return retVal;
        }


        public static string GetStringValue(JavaScriptObject pObject, string pName, string pDefaultValue)
        {
            string value = GetStringValue(pObject, pName);
            // An empty string counts as missing, so an explicit "" also yields the default.
            if (string.IsNullOrEmpty(value))
            {
                return pDefaultValue;
            }
            return value;
        }

        /// <summary>
        /// This method gets the locales value off of the JavaScriptObject instance.
        /// </summary>
        /// <param name="pDocumentObject"></param>
        /// <returns></returns>
        public static List<int> GetDocumentLocales(JavaScriptObject pDocumentObject)
        {
            List<int> retVal = new List<int>();
            JavaScriptArray localeArray = (JavaScriptArray)pDocumentObject["locales"];
            // Each element is unboxed to int, so a locale stored as a long or a string throws.
            foreach (int locale in localeArray)
            {
                retVal.Add(locale);
            }

            return retVal;
        }
    }
}
