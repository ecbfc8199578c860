/*
 * Holds a user's account profile and checks fields as they are assigned. Several setters throw
 * ArgumentException with localized text from CommonLibrary when a value is blank or malformed, and
 * AreAllFieldsValid runs those checks again over the whole object. Country and document names are
 * resolved through two id-to-name dictionaries passed to the constructor. IdCountry and IdDocType
 * hold the stored values, and the name properties translate between ids and names in both
 * directions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Core.Utils;

namespace Core.BL
{
	public class AccountDetails
	{
		/// <summary>
		/// Id-to-name lookup for countries; when it is null, Country reads as null and any name
		/// written to Country sets IdCountry to 0.
		/// </summary>
		private Dictionary<long, string> countries;
		/// <summary>
		/// Id-to-name lookup for second document types, shared by SecondDocTitle and DocType; when
		/// it is null, both of those read as null.
		/// </summary>
		private Dictionary<long, string> secondDocTypes;

		public Dictionary<long, string> Countries {
			get {
				return countries;
			}
			protected set {
				countries = value;
			}
		}

		public Dictionary<long, string> SecondDocTypes {
			get {
				return secondDocTypes;
			}
			protected set {
				secondDocTypes = value;
			}
		}

		public long Id { get; set; }

		public long IdCurrency { get; set; }

		public long IdCountry { get; set; }

		public long IdDocType { get; set; }

		/// <summary>
		/// Reads as FEMALE, the enum's zero value, until it is assigned.
		/// </summary>
		public GenderEnum Gender { get; set; }

		private long idLang;
		public long IdLang {
			get { return idLang; }
			set { if (idLang != value) idLang = value; }
		}

		private string upload;
		public string Upload {
			get { return upload; }
			set { if (upload != value) upload = value; }
		}

		private bool subscribedToNews;
		public bool SubscribedToNews {
			get { return subscribedToNews; }
			set { subscribedToNews = value; }
		}

		private string secondDocNumber;
		public string SecondDocNumber {
			get { return secondDocNumber; }
			set { if (secondDocNumber != value) secondDocNumber = value; }
		}

		private DateTime passportDate;
		public DateTime PassportDate {
			get { return passportDate; }
			set { if (passportDate != value) passportDate = value; }
		}

		private string login;
		public string Login {
			get { return login; }
			set {
				// The value is stored before the check, so when the check fails the field already
				// holds the rejected login. The localized LOGIN_ERROR text is passed as the
				// exception's parameter name, while its message is a fixed English sentence.
				login = value;

				if (!IsLoginValid())
					throw new ArgumentException("Login must be not null and higher than 2 symbols", CommonLibrary.Instance.GetMessage(Messages.LOGIN_ERROR));
			}
		}

		public bool IsLoginValid()
		{
			if (string.IsNullOrWhiteSpace(Login))
				return false;

			// The first character must be a lowercase Cyrillic letter, a Latin letter, a hyphen, a
			// digit or an underscore, followed by at least two non-whitespace characters. Only the
			// start is anchored, so "ab1" and "ab1 x" pass while "ab" and "a b1" fail.
			var match = new Regex(@"^[\u0430-\u044Fa-zA-Z\-0-9_]\S{2,}").Match(Login);
			return match.Success;
		}

		private string firstName;
		public string FirstName {
			get { return firstName; }
			set {
				// Validation runs only when the value changes. Assigning null to a name that is
				// still null passes silently, while an empty or whitespace string throws and
				// leaves the previous name in place.
				if (firstName != value) {
					if (string.IsNullOrWhiteSpace(value)) {
						throw new ArgumentException(CommonLibrary.Instance.GetMessage(Messages.FIELD_NAME_ERROR) + " " +
							CommonLibrary.Instance.GetMessage(Messages.MUST_BE_FILLED), CommonLibrary.Instance.GetMessage(Messages.NAME));
					}

					firstName = value;
				}
			}
		}

		private string secondName;
		public string SecondName {
			get { return secondName; }
			set {
				// Same change-only rule as FirstName, using the middle-name messages.
				if (secondName != value) {
					if (string.IsNullOrWhiteSpace(value)) {
						throw new ArgumentException(CommonLibrary.Instance.GetMessage(Messages.FIELD_MIDDLENAME_ERROR) + " " +
						                                      CommonLibrary.Instance.GetMessage(Messages.MUST_BE_FILLED), CommonLibrary.Instance.GetMessage(Messages.MIDDLE_NAME));
					}

					secondName = value;
				}
			}
		}

		private string lastName;
		public string LastName {
			get { return lastName; }
			set {
				if (lastName != value) {
					if (string.IsNullOrWhiteSpace(value)) {
						throw new ArgumentException(CommonLibrary.Instance.GetMessage(Messages.FIELD_LASTNAME_ERROR) + " " +
						                                      CommonLibrary.Instance.GetMessage(Messages.MUST_BE_FILLED), CommonLibrary.Instance.GetMessage(Messages.LAST_NAME));
					}

					lastName = value;
				}
			}
		}

		private string email;
		public string Email {
			get { return email; }

			set {
				// As with Login, the value is stored before validation, so a rejected email stays
				// in the field after the throw.
				email = value;

				if (!IsEmailValid())
					throw new ArgumentException(CommonLibrary.Instance.GetMessage(Messages.FIELD_EMAIL_ERROR));
			}
		}

		public bool IsEmailValid() => Core.Utils.Utils.IsEmailValid(Email);

		private string city;
		public string City {
			get { return city; }
			set {
				// Every assignment is checked, even one that repeats the current value; a null,
				// empty or whitespace city is stored first and then rejected.
				city = value;

				if (!IsCityValid()) {
					throw new ArgumentException(CommonLibrary.Instance.GetMessage(Messages.FIELD_CITY_ERROR) + " " +
						                                      CommonLibrary.Instance.GetMessage(Messages.MUST_BE_FILLED));
				}
			}
		}

		public bool IsCityValid()
		{
			return !string.IsNullOrWhiteSpace(City);
		}

		private string adress;
		public string Adress {
			get { return adress; }
			set {
				// Same store-then-check order as City.
				adress = value;

				if (!IsAdressValid()) {
					throw new ArgumentException(CommonLibrary.Instance.GetMessage(Messages.FIELD_ADDRESS_ERROR) + " " +
						                                      CommonLibrary.Instance.GetMessage(Messages.MUST_BE_FILLED));
				}
			}
		}

		public bool IsAdressValid()
		{
			return !string.IsNullOrWhiteSpace(Adress);
		}

		private string phone;
		public string Phone {
			get { return phone; }
			set { if (phone != value) phone = value; }
		}

		private string phonePass;
		public string PhonePass {
			get { return phonePass; }
			set { if (phonePass != value) phonePass = value; }
		}

		/// <summary>
		/// Both dictionaries are kept by reference as given. When Countries has entries, IdCountry
		/// starts at the first key the dictionary enumerates; otherwise it stays 0.
		/// </summary>
		public AccountDetails(Dictionary<long, string> Countries, Dictionary<long, string> SecondDocTypes)
		{
			this.Countries = Countries;
			this.SecondDocTypes = SecondDocTypes;
			if (Countries != null && Countries.Count > 0) {
				//Defaultvalue
				IdCountry = Countries.Keys.First();
			}
		}

		/// <summary>
		/// Empty details for a signed-out manager: no countries and no document types.
		/// </summary>
		public AccountDetails() : this(null, null)
		{
		}

		public string FullName {
			// Joins the three names with single spaces, and a null part becomes empty text. For
			// example, FirstName "Ann", no SecondName and LastName "Lee" give "Ann  Lee" with two
			// spaces.
			get { return string.Format("{0} {1} {2}", FirstName, SecondName, LastName); }
		}

		public string Country {
			get {
				if (Countries != null && Countries.ContainsKey(IdCountry))
					return Countries[IdCountry];

				return null;
			}
			set {
				// Reverse lookup by name: when several ids share the name, the first one
				// enumerated wins. A name that is not among the values, or a null Countries, sets
				// IdCountry to 0.
				if (Countries != null && Countries.ContainsValue(value)) {
					IdCountry = Countries.FirstOrDefault(a => a.Value == value).Key;
				} else {
					IdCountry = 0;
				}
			}
		}

		/// <summary>
		/// Reads and writes IdDocType through SecondDocTypes exactly as DocType does, so setting
		/// either one changes both.
		/// </summary>
		public string SecondDocTitle {
			get {
				if (SecondDocTypes != null && SecondDocTypes.ContainsKey(IdDocType))
					return SecondDocTypes[IdDocType];

				return null;
			}
			set {
				if (SecondDocTypes != null && SecondDocTypes.ContainsValue(value)) {
					IdDocType = SecondDocTypes.FirstOrDefault(a => a.Value == value).Key;
				} else {
					IdDocType = 0;
				}
			}
		}

		/// <summary>
		/// First, second and last names are checked here too, because their setters never run
		/// while the names are still unassigned.
		/// </summary>
		public bool AreAllFieldsValid()
		{
			// Evaluates left to right and stops at the first failing check. Phone, PhonePass,
			// Upload and the document fields are not part of this check.
			return !string.IsNullOrWhiteSpace(FirstName) &&
				!string.IsNullOrWhiteSpace(SecondName) &&
				!string.IsNullOrWhiteSpace(LastName) &&
				IsCityValid() &&
				IsAdressValid() &&
				IsEmailValid() &&
				IsLoginValid();
		}

		public string DocType {
			get {
				if (SecondDocTypes != null && SecondDocTypes.ContainsKey(IdDocType))
					return SecondDocTypes[IdDocType];

				return null;
			}
			set {
				if (SecondDocTypes != null && SecondDocTypes.ContainsValue(value)) {
					IdDocType = SecondDocTypes.FirstOrDefault(a => a.Value == value).Key;
				} else {
					IdDocType = 0;
				}
			}
		}

		public enum GenderEnum
		{
			FEMALE,
			MALE
		}
	}
}
