/*
 * Holds one account's identity-document details (names, passport data, country and document type)
 * for a data-bound UI and checks each value as it is assigned. Each text or date property setter
 * stores the value in its backing field first and then runs the matching Is...Valid method,
 * throwing ArgumentException if that check fails. Country and document type are kept as numeric
 * ids, and name-based properties translate them through the two lookup dictionaries given to the
 * constructor. ClearData resets every backing field without going through the setters and then
 * raises PropertyChanged for each property it touched.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Core.BL
{
    public class AccountDocsDetails : INotifyPropertyChanged
    {
        /// <summary>
        /// Backing fields for the validated properties; only the setters and ClearData write them
        /// directly.
        /// </summary>
        private string field_firstName;
        private string field_secondName;
        private string field_lastName;
        private string field_passportSeries;
        private string field_passportNumber;
        private string field_passporIssued;
        /// <summary>
        /// Starting both dates at the current moment means a new instance fails IsBirthDateValid
        /// and IsPassportDateValid until real dates are assigned, because today's date counts as
        /// invalid.
        /// </summary>
        private DateTime field_birthDate = DateTime.Now;
        private DateTime field_passportDate = DateTime.Now;

        /// <summary>
        /// Id-to-name lookups supplied to the constructor; PassportCountry and DocTitle read and
        /// write through them, and only this class or subclasses can replace them.
        /// </summary>
        public Dictionary<long, string> Countries { get; protected set; }
        public Dictionary<long, string> DocTypes { get; protected set; }

        /// <summary>
        /// Plain ids with no check against the dictionaries; 0 is what the name setters store when
        /// a name is not found.
        /// </summary>
        public long IdPassportCountry { get; set; }
        public long IdDocType { get; set; }
        public string FirstName
        {
            get
            {
                return field_firstName;
            }
            set
            {
                // The value is stored before the check, so when the exception is thrown the
                // property already holds the rejected value. A null or empty string throws here.
                field_firstName = value;
                if (!IsFirstNameValid())
                {
                    throw new ArgumentException("First name length cannot exceed 30 symbols", "FirstName");
                }
            }
        }
        public string SecondName
        {
            get
            {
                return field_secondName;
            }
            set
            {
                field_secondName = value;
                if (!IsSecondNameValid())
                {
                    throw new ArgumentException("Second name length cannot exceed 30 symbols", "SecondName");
                }
            }
        }
        public string LastName
        {
            get
            {
                return field_lastName;
            }
            set
            {
                field_lastName = value;
                if (!IsLastNameValid())
                {
                    throw new ArgumentException("Last name length cannot exceed 30 symbols", "LastName");
                }
            }
        }
        public DateTime BirthDate
        {
            get
            {
                return field_birthDate;
            }
            set
            {
                // Example: assigning today's date, or default(DateTime), stores it and then
                // throws, since IsBirthDateValid rejects both.
                field_birthDate = value;
                if (!IsBirthDateValid())
                {
                    throw new ArgumentException("Birth date is not valid", "BirthDate");
                }
            }
        }
        public DateTime PassportDate
        {
            get
            {
                return field_passportDate;
            }
            set
            {
                field_passportDate = value;
                if (!IsPassportDateValid())
                {
                    throw new ArgumentException("Passport issued date is not valid", "PassportDate");
                }
            }
        }
        public string PassportSeries
        {
            get
            {
                return field_passportSeries;
            }
            set
            {
                field_passportSeries = value;
                if (!IsPassportSeriesValid())
                {
                    throw new ArgumentException("Passport series length cannot exceed 30 symbols", "PassportSeries");
                }
            }
        }
        public string PassportNumber
        {
            get
            {
                return field_passportNumber;
            }
            set
            {
                field_passportNumber = value;
                if (!IsPassportNumberValid())
                {
                    throw new ArgumentException("Passport number length cannot exceed 30 symbols", "PassportNumber");
                }
            }
        }
        public string PassportIssued
        {
            get
            {
                return field_passporIssued;
            }
            set
            {
                field_passporIssued = value;
                if (!IsPassportIssuedValid())
                {
                    throw new ArgumentException("Passport issuedBy length cannot exceed 30 symbols", "PassportIssued");
                }
            }
        }

        /// <summary>
        /// Writes the fields directly so the setters' checks cannot throw on the empty strings and
        /// current dates it assigns. After this call AreAllFieldsValid returns false.
        /// </summary>
        public void ClearData()
        {
            field_firstName = "";
            field_secondName = "";
            field_lastName = "";
            field_birthDate = DateTime.Now;
            field_passportSeries = "";
            field_passportNumber = "";
            field_passportDate = DateTime.Now;
            field_passporIssued = "";

            // The event is raised only when handlers are attached; the eight notifications use the
            // public property names so bindings re-read the cleared values.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs("FirstName"));
                PropertyChanged(this, new PropertyChangedEventArgs("SecondName"));
                PropertyChanged(this, new PropertyChangedEventArgs("LastName"));
                PropertyChanged(this, new PropertyChangedEventArgs("BirthDate"));
                PropertyChanged(this, new PropertyChangedEventArgs("PassportDate"));
                PropertyChanged(this, new PropertyChangedEventArgs("PassportSeries"));
                PropertyChanged(this, new PropertyChangedEventArgs("PassportNumber"));
                PropertyChanged(this, new PropertyChangedEventArgs("PassportIssued"));
            }
        }
        public string PassportCountry
        {
            get
            {
                // Returns null when there is no lookup or when the current id is not one of its
                // keys, for example after the setter stored 0.
                if (Countries != null && Countries.ContainsKey(IdPassportCountry))
                {
                    return Countries[IdPassportCountry];
                }
                else
                {
                    return null;
                }
            }
            set
            {
                if (Countries != null && Countries.ContainsValue(value))
                {
                    // When several ids map to the same name, the first pair the dictionary
                    // enumerates wins.
                    IdPassportCountry = Countries.FirstOrDefault(a => a.Value == value).Key;
                }
                else
                {
                    // An unknown name or a missing lookup resets the id to 0 rather than leaving
                    // the previous id.
                    IdPassportCountry = 0;
                }
            }
        }
        /// <summary>
        /// The name and passport text checks only require a non-null, non-empty string;
        /// whitespace-only strings pass.
        /// </summary>
        public bool IsFirstNameValid()
        {
            return !string.IsNullOrEmpty(FirstName);
        }
        public bool IsSecondNameValid()
        {
            return !string.IsNullOrEmpty(SecondName);
        }
        public bool IsLastNameValid()
        {
            return !string.IsNullOrEmpty(LastName);
        }
        public bool IsPassportSeriesValid()
        {
            return !string.IsNullOrEmpty(PassportSeries);
        }
        public bool IsPassportNumberValid()
        {
            return !string.IsNullOrEmpty(PassportNumber);
        }
        public bool IsPassportIssuedValid()
        {
            return !string.IsNullOrEmpty(PassportIssued);
        }
        public bool IsPassportDateValid()
        {
            // Dates are compared as culture-formatted short date strings, so the time of day is
            // ignored and only the calendar day matters.
            string passportDate = PassportDate.ToShortDateString();
            string now = DateTime.Now.ToShortDateString();
            string passportDateEmpty = new DateTime().ToShortDateString();

            // Valid only when the day differs from today and from default(DateTime); the result
            // therefore changes as the current date advances.
            if (passportDate != now && passportDate != passportDateEmpty)
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// Same rule as IsPassportDateValid, applied to BirthDate.
        /// </summary>
        public bool IsBirthDateValid()
        {
            string birthDate = BirthDate.ToShortDateString();
            string now = DateTime.Now.ToShortDateString();
            string birthDateEmpty = new DateTime().ToShortDateString();

            if (birthDate != now && birthDate != birthDateEmpty)
            {
                return true;
            }

            return false;
        }


        public long uid { get; set; }

        public string DocTitle
        {
            get
            {
                if (DocTypes != null && DocTypes.ContainsKey(IdDocType))
                {
                    return DocTypes[IdDocType];
                }
                else
                {
                    return null;
                }
            }
            set
            {
                // Mirrors PassportCountry: a name found in DocTypes selects the first matching id,
                // otherwise the id becomes 0.
                if (DocTypes != null && DocTypes.ContainsValue(value))
                {
                    IdDocType = DocTypes.FirstOrDefault(a => a.Value == value).Key;
                }
                else
                {
                    IdDocType = 0;
                }
            }
        }

        /// <summary>
        /// Stores the lookups and uid, then preselects the first key each non-empty dictionary
        /// enumerates. With a null or empty dictionary the id stays 0 and the matching name
        /// property returns null.
        /// </summary>
        public AccountDocsDetails(Dictionary<long, string> Countries, long uid, Dictionary<long, string> DocTypes)
        {
            this.Countries = Countries;
            this.DocTypes = DocTypes;
            this.uid = uid;

            if (Countries != null && Countries.Count > 0)
            {
                IdPassportCountry = Countries.Keys.First();
            }
            if (DocTypes != null && DocTypes.Count > 0)
            {
                IdDocType = DocTypes.Keys.First();
            }
        }

        /// <summary>
        /// Runs all eight checks with short-circuit evaluation and returns true only if every one
        /// passes; a freshly constructed or cleared instance fails at the first date check.
        /// </summary>
        public bool AreAllFieldsValid()
        {
            if (IsBirthDateValid() &&
                IsFirstNameValid() &&
                IsLastNameValid() &&
                IsPassportDateValid() &&
                IsPassportIssuedValid() &&
                IsPassportNumberValid() &&
                IsPassportSeriesValid() &&
                IsSecondNameValid())
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// In this class only ClearData raises this event; the property setters do not.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
