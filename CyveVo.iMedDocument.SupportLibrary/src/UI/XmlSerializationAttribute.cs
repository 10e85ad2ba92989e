using System;

namespace CyveVo.iMedDocument.SupportLibrary.UI
{
	/// <summary>
	/// The kind of XML node a field property is kept in.
	/// </summary>
	public enum NodeType
	{
		Attribute,
		Rule,
		ListItems,
		ValueList
	}

	/// <summary>
	/// This is an attribute class that is used to connect properties of a class to the XML
	/// nodes that they are kept in: the node path relative to the field node and the attribute or
	/// element name.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class XmlSerializationAttribute : Attribute
	{
		private NodeType _nodeType;
		private string _nodePath = string.Empty;
		private string _name = string.Empty;
		private bool _isEditable;
		private bool _isEncoded;
		private bool _isText;

		public XmlSerializationAttribute(NodeType pNodeType, string pNodePath, string pName, bool pIsEditable = false, bool pIsEncoded = false, bool pIsText = false)
		{
			_nodeType = pNodeType;
			_nodePath = pNodePath;
			_name = pName;
			_isEditable = pIsEditable;
			_isEncoded = pIsEncoded;
			_isText = pIsText;
		}

		public NodeType NodeType
		{
			get
			{
				return _nodeType;
			}
		}

		public string NodePath
		{
			get
			{
				return _nodePath;
			}
		}

		public string Name
		{
			get
			{
				return _name;
			}
		}

		public bool IsEditable
		{
			get
			{
				return _isEditable;
			}
		}

		public bool IsEncoded
		{
			get
			{
				return _isEncoded;
			}
		}

		public bool IsText
		{
			get
			{
				return _isText;
			}
		}
	}
}
