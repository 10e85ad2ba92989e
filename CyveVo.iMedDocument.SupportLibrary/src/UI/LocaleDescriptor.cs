namespace CyveVo.iMedDocument.SupportLibrary.UI
{
	/// <summary>
	/// This class contains mappings between a locale's name and its id.  
	/// </summary>
	public class LocaleDescriptor
	{
		private int _localeId = -1;
		private string _localeName = string.Empty;

		public LocaleDescriptor(int pLocaleId, string pLocaleName)
		{
			_localeId = pLocaleId;
			_localeName = pLocaleName;
		}

		public int Id
		{
			get{ return _localeId;}
		}

		public string Name
		{
			get{ return _localeName;}
		}

		/// <summary>
		/// Returns the name so that list controls display the locale by its name.
		/// </summary>
		public override string ToString()
		{
			return _localeName;
		}

	}//end class LocaleDescriptor
}
