using System.Collections.Generic;

namespace Core.Utils
{
	/// <summary>
	/// Holds the texts of Messages: field names and validation errors of the account details, bet
	/// type names and the two log line formats.
	/// </summary>
	public class CommonLibrary
	{
		private static readonly CommonLibrary instance = new CommonLibrary();

		public static CommonLibrary Instance
		{
			get
			{
				return instance;
			}
		}

		private readonly Dictionary<Messages, string> messages = new Dictionary<Messages, string>()
		{
			{ Messages.LOGIN_ERROR, "Login" },
			{ Messages.FIELD_NAME_ERROR, "First name" },
			{ Messages.FIELD_MIDDLENAME_ERROR, "Middle name" },
			{ Messages.FIELD_LASTNAME_ERROR, "Last name" },
			{ Messages.FIELD_EMAIL_ERROR, "E-mail is not valid" },
			{ Messages.FIELD_CITY_ERROR, "City" },
			{ Messages.FIELD_ADDRESS_ERROR, "Address" },
			{ Messages.MUST_BE_FILLED, "must be filled" },
			{ Messages.NAME, "FirstName" },
			{ Messages.MIDDLE_NAME, "SecondName" },
			{ Messages.LAST_NAME, "LastName" },
			{ Messages.BET_TYPE_ORDINAR, "Single" },
			{ Messages.BET_TYPE_EXPRESS, "Express" },
			{ Messages.BET_TYPE_SYSTEM, "System" },
			{ Messages.BET_TYPE_TOTO, "Toto" },
			{ Messages.BET_TYPE_COMPLEX, "Complex system" },
			{ Messages.LIVE, " Live" },
			// date, id, type, sum, potential win
			{ Messages.BET_LOG_STRING_FORMAT, "{0} #{1} {2}: stake {3}, potential win {4}" },
			// date, url, message
			{ Messages.PAYLOAD_TO_STRING, "{0} {1}: {2}" }
		};

		protected CommonLibrary()
		{
		}

		public string GetMessage(Messages message)
		{
			return messages[message];
		}
	}
}
