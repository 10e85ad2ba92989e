/*
 * Reads a multi-select delimiter string and works out which separator to use, whether it goes
 * before each value, and whether the string ends in a newline. Everything is computed once in the
 * constructor, and the class exposes it through read-only getters.
 */
using System;

namespace CyveVo.iMedDocument.SupportLibrary.UI
{
	/// <summary>
	/// This class containes various properties set up by parsing a given delimiter
	/// </summary>
	public class ListItemDelimiterProperties
	{
		private bool _delimiterAppearsBeforeValue;
		private bool _insertCRBeforeItem;
		private string _firstCharacter = string.Empty;
		private string _multiSelectDelimiter = string.Empty;

		public ListItemDelimiterProperties(string pDelimiter)
		{
			// An empty delimiter makes Substring throw, so the caller must pass at least one
			// character.
			_firstCharacter = pDelimiter.Substring(0, 1);
			
			if (_firstCharacter.Equals("·") || _firstCharacter.Equals("-"))
			{
				// A longer bullet delimiter such as "-" followed by a newline is cut to "-" and
				// marked as going before each value. A bare "-" is kept whole and goes after.
				if (pDelimiter.Length > 1)
				{
					_multiSelectDelimiter = _firstCharacter;
					_delimiterAppearsBeforeValue = true;
				}
				else
				{
					_multiSelectDelimiter = pDelimiter;
					_delimiterAppearsBeforeValue = false;
				}
			}
			else
			{
				// Any other delimiter, such as ",", is kept whole, and DelimiterBeforeValue stays
				// false.
				_multiSelectDelimiter = pDelimiter;
			}
			// Checked on the full input, so a delimiter like ",\r\n" sets this on Windows, where
			// NewLine is "\r\n".
			_insertCRBeforeItem = (pDelimiter.EndsWith(Environment.NewLine));
		}

		#region accessors/mutators
		public bool DelimiterBeforeValue
		{
			get{ return _delimiterAppearsBeforeValue;}
		}
		public bool InsertNewLineBeforeItem
		{
			get{ return _insertCRBeforeItem;}
		}
		public string MultiSelectDelimiter
		{
			get{ return _multiSelectDelimiter;}
		}
		public string FirstCharacter
		{
			get{ return _firstCharacter;}
		}
		#endregion
	}
}
