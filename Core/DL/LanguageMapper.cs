/*
 * Holds the current language string and maps three-letter language codes to numeric ids.
 */
namespace Core.DL
{
	public static class LanguageMapper
	{
		#region Properties & variables

		static string _currentLanguage;
		public static string CurrentLanguage
		{
			get
			{
				return _currentLanguage;
			}
			set
			{
				_currentLanguage = value;
			}
		}

		#endregion

		#region Methods

		public static int GetLanguageId(string iso3)
		{
			int result = 0;
			// "spa" gives 4 and "ger" gives 2. Any other code, null included, gives 1, the same as
			// "eng".
			switch (iso3)
			{
				case "rus":
					result = 0;
					break;
				case "eng":
					result = 1;
					break;
				case "ger":
					result = 2;
					break;
				case "spa":
					result = 4;
					break;
				default:
					result = 1;
					break;
			}
			
			return result;
		}

		#endregion
	}
}
