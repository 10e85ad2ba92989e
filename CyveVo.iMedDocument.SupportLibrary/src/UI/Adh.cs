/*
 * Parses a delimited name/value string, by default like "a=1^b=2", into a NameValueCollection and
 * offers typed getters over it. The constructor stores the split character and pair separator
 * before splitting, because splitString reads both. Put appends to a caller-held string and leaves
 * the parsed collection unchanged, while ToString rebuilds text from the collection with this
 * instance's own separators.
 */
using System;
using System.Collections.Specialized;
using System.Reflection;
using System.Text;
using log4net;

namespace CyveVo.iMedDocument.SupportLibrary.UI
{
	public class Adh
	{
		private readonly NameValueCollection _col = new NameValueCollection();

		public const char DefaultSplitChar = '^';
		public const string DefaultNameValuePairSeparator = "=";

		private char _splitChar;
		private char[] _splitChars;

	    public char splitChar
	    {
	        get { return _splitChar; }
	        set { _splitChar = value; }
	    }

	    private String _nvpSeparator;
	    public String nvpSeparator
	    {
	        get { return _nvpSeparator; }
	        set { _nvpSeparator = value; }
	    }

	    public int Count
		{
			get { return _col.Count; }
		}

		public NameValueCollection Collection
		{
			get { return _col; }
		}

		public string Get(string name)
		{
			return _col.Get(name);
		}

		public int GetInt(string name)
		{
			string value = Get(name);
			if (string.IsNullOrEmpty(value))
			{
				// A missing or empty value throws InvalidParameterException; a non-numeric one
				// throws the FormatException from Convert.ToInt32.
				throw new InvalidParameterException(name);
			}
			return Convert.ToInt32(value);
		}

		public int GetInt(string name, int pDefaultValue)
		{
			var result = -1;
			var value = Get(name);

			if (string.IsNullOrEmpty(value))
			{
				result = pDefaultValue; //Use the given default value
			}
			else
			{
				result = Convert.ToInt32(value);
			}

			return result;
		}

		public bool GetBool(string name)
		{
			string value = Get(name);
			if (string.IsNullOrEmpty(value))
			{
				throw new InvalidParameterException(name);
			}
			// This overload does not map 0/1, so a stored "1" makes Convert.ToBoolean throw; only
			// "true"/"false" in any case parse.
			return Convert.ToBoolean(value);
		}

		public bool GetBool(string name, bool pDefaultValue)
		{
			var result = false;
			var value = Get(name);

			// A missing or empty value stays empty, so the check below returns pDefaultValue.
			if (!string.IsNullOrEmpty(value))
			{
				//Accepts 0 or 1 as value from ADH
				if (value.Equals("0"))
				{
					value = "false";
				}
				if (value.Equals("1"))
				{
					value = "true";
				}
			}

			if (string.IsNullOrEmpty(value))
			{
				result = pDefaultValue; //Use the given default value
			}
			else
			{
				result = Convert.ToBoolean(value);
			}

			return result;
		}

		public string Put(ref string adh, string name, string value)
		{
			// Every call puts the split character first, so "" becomes "^a=1"; the empty leading
			// entry is dropped again when parsed.
			return adh = string.Concat(adh, _splitChar, name, _nvpSeparator, value);
		}

		public string Put(ref string adh, string name, int pValue)
		{
			return Put(ref adh, name, Convert.ToString(pValue));
		}

		public string Put(ref string adh, string name, bool pValue)
		{
			if (pValue)
			{
				// Writing 1/0 matches the mapping in GetBool(name, default), which turns them back
				// into true/false.
				return Put(ref adh, name, "1"); //We are using 1 and 0 for booleans
			}
            return Put(ref adh, name, "0"); //We are using 1 and 0 for booleans
		}



		public Adh(string adh) : this(adh, DefaultSplitChar, DefaultNameValuePairSeparator)
		{
		}

		public Adh(string adh, char pSplitChar, string pNvpSeparator)
		{
		    splitChar = pSplitChar;
		    // Built after splitChar is set because splitString below splits on this array.
		    _splitChars = new[] {_splitChar};
			_nvpSeparator = pNvpSeparator;
		    splitString(adh);
		}

		private void splitString(string adh)
		{

			// Null adh throws here; RemoveEmptyEntries drops empty pieces, so leading, trailing or
			// doubled split characters are ignored.
			var pairs = adh.Split(_splitChars, StringSplitOptions.RemoveEmptyEntries);

			foreach (var pair in pairs)
			{
				var nv = pair.Split(new [] { nvpSeparator }, StringSplitOptions.RemoveEmptyEntries);

				// "a=b=c" gives three parts and stores only "b"; "a=" gives one part and is logged
				// and skipped. A repeated name overwrites the earlier value.
				if (nv.Length >= 2)
				{
					_col[nv[0]] = nv[1];
				}
				else if (adh.Length > 0)
				{
					log.DebugFormat("Can't split ADH pair into a name and value: '{0}'", pair);
				}
			}
		}

		public override string ToString()
		{
			var adh = new StringBuilder();
			foreach (var name in _col.AllKeys)
			{
				// Writes this instance's separator and split character, so the text parses again
				// with the same settings.
				adh.AppendFormat("{0}{1}{2}{3}", name, _nvpSeparator, _col[name], _splitChar);

			}

			//Remove the last split character
			if (adh.Length > 0)
			{
				// For a=1 and b=2 the loop builds "a=1^b=2^", and removing the final character
				// leaves "a=1^b=2".
				adh.Remove(adh.Length - 1, 1);
			}

			return adh.ToString();
		}

		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
	}
}
