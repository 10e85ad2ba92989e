/*
 * Holds how one property maps to JSON: the key name, an optional parent key, and flags that pick
 * whether the value is written as a bool, an int, a string or an array. The flags are only stored
 * here; the serializer reads them through the getters.
 */
using System;

namespace CyveVo.iMedDocument.SupportLibrary.UI
{
	/// <summary>
	/// This is an attribute class that is used to connect properties of a class to the json
	/// names that they represent.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class JSONSerializationAttribute : Attribute
	{
		private bool _isBoolValue;
		private bool _isNumericValue;
		private string _objectName = string.Empty;
		private string _parentObjectName = string.Empty;
		private bool _isArray;
		/// <summary>
		/// Starts at -1 and changes only when the six-argument constructor is used.
		/// </summary>
		private int _associateToLocaleId = -1;

		/// <summary>
		/// Only the key name is required; with every flag left false, the value is written as a
		/// string.
		/// </summary>
		public JSONSerializationAttribute(string pObjectName, string pParentObjectName = "", bool pIsBoolValue = false, bool pIsNumericValue = false, bool pIsArray = false)
		{
			_objectName = pObjectName;
			_parentObjectName = pParentObjectName;
			_isBoolValue = pIsBoolValue;
			_isNumericValue = pIsNumericValue;
			_isArray = pIsArray;
		}

		public JSONSerializationAttribute(string pObjectName, string pParentObjectName, int pAssociateToLocaleId, bool pIsBoolValue, bool pIsNumericValue, bool pIsArray)
		{
			_objectName = pObjectName;
			_parentObjectName = pParentObjectName;
			_isBoolValue = pIsBoolValue;
			_isNumericValue = pIsNumericValue;
			_isArray = pIsArray;
			_associateToLocaleId = pAssociateToLocaleId;
		}


		public string ObjectName
		{
			get
			{
				return _objectName;
			}
		}

		public string ParentObjectName
		{
			get
			{
				return _parentObjectName;
			}
		}

		public bool IsBoolValue
		{
			get
			{
				return _isBoolValue;
			}
		}

		public bool IsNumericValue
		{
			get
			{
				return _isNumericValue;
			}
		}

		public bool IsArray
		{
			get
			{
				return _isArray;
			}
		}
	}
}
