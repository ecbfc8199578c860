/*
 * Holds one account's data in plain fields behind get/set properties that do no checks. It stores
 * identifiers and login, three numeric status codes, minimum bet amounts for live and line, and
 * three nested records for the balance, the paypass state and the identification state. The
 * constructor gives every new instance a fresh balance and paypass record, an empty login and id
 * zero. It leaves CupisState null, so callers must assign it or check it before reading State,
 * ErrorCode or OperationsCount.
 */
using System;
using Core.BL.Managers;

namespace Core.BL
{
    public class AccountInfo
    {
        private long _idType;
        private string _upl;
        private string _login;
        private long _id;
        /// <summary>
        /// BlockStatus, VipRestrict and OnePos are raw long codes. Nothing in this class maps them
        /// to meanings or limits their range, and all three stay 0 unless a caller sets them.
        /// </summary>
        private long _blockStatus;
        private long _vipRestrict;
        private long _onePos;
        /// <summary>
        /// Neither minimum bet is set by the constructor, so both read 0 until assigned.
        /// </summary>
        private decimal _minBetLive;
        private decimal _minBetLine;
        private BalanceInfo _balance;
        private PaypassInfo _paypass;
        private CupisStateInfo _cupisState;

        public long IdType
        {
            get { return _idType; }
            set { _idType = value; }
        }

        public string upl
        {
            get { return _upl; }
            set { _upl = value; }
        }

        public string Login
        {
            get { return _login; }
            set { _login = value; }
        }

        public long Id
        {
            get { return _id; }
            set { _id = value; }
        }

        public long BlockStatus
        {
            get { return _blockStatus; }
            set { _blockStatus = value; }
        }

        public long VipRestrict
        {
            get { return _vipRestrict; }
            set { _vipRestrict = value; }
        }

        public long OnePos
        {
            get { return _onePos; }
            set { _onePos = value; }
        }

        public decimal MinBetLive
        {
            get { return _minBetLive; }
            set { _minBetLive = value; }
        }

        public decimal MinBetLine
        {
            get { return _minBetLine; }
            set { _minBetLine = value; }
        }

        public BalanceInfo Balance
        {
            get { return _balance; }
            set { _balance = value; }
        }

        public PaypassInfo Paypass
        {
            get { return _paypass; }
            set { _paypass = value; }
        }

        public CupisStateInfo CupisState
        {
            get { return _cupisState; }
            set { _cupisState = value; }
        }

        /// <summary>
        /// Only Balance, Login, Id and Paypass are initialised here. IdType, upl and the numeric
        /// codes keep their defaults of 0 or null, and CupisState stays null. Setting Login to an
        /// empty string means string calls on it do not throw on a new instance, though a caller
        /// can still assign null later.
        /// </summary>
        public AccountInfo()
        {
            // The new balance has every amount at 0 and a null Currency until a caller fills it.
            this.Balance = new BalanceInfo();
            this.Login = "";
            this.Id = 0;
            this.Paypass = new PaypassInfo();
        }

        /// <summary>
        /// The setters store each amount as given and do not keep Credit, Available, CurrentBets,
        /// Requested, Total and Bonus consistent with one another. Any relation between them, and
        /// any sign rule, is up to whoever fills the record.
        /// </summary>
        public class BalanceInfo
        {
            private decimal _credit;
            private decimal _available;
            private decimal _currentBets;
            private decimal _total;
            private decimal _requested;
            private decimal _bonus;
            private string _currency;

            /// <summary>
            /// Остаток средств на счету.
            /// </summary>
            public decimal Credit
            {
                get { return _credit; }
                set { _credit = value; }
            }

            /// <summary>
            /// Доступные средства на счету.
            /// </summary>
            public decimal Available
            {
                get { return _available; }
                set { _available = value; }
            }

            /// <summary>
            /// Сумма средств в пари.
            /// </summary>
            public decimal CurrentBets
            {
                get { return _currentBets; }
                set { _currentBets = value; }
            }

            /// <summary>
            /// Общая сумма средств.
            /// </summary>
            public decimal Total
            {
                get { return _total; }
                set { _total = value; }
            }

            /// <summary>
            /// Сумма зарезервированных в текущих пари средств.
            /// </summary>
            public decimal Requested
            {
                get { return _requested; }
                set { _requested = value; }
            }

            /// <summary>
            /// Сумма бонусных средств.
            /// </summary>
            public decimal Bonus
            {
                get { return _bonus; }
                set { _bonus = value; }
            }

            /// <summary>
            /// Валюта.
            /// </summary>
            public string Currency
            {
                get { return _currency; }
                set { _currency = value; }
            }
        }

        /// <summary>
        /// Paypass state is kept as a status from AuthorizationManager.PaypassStatus, a text
        /// message and a reset date.
        /// </summary>
        public class PaypassInfo
        {
            private AuthorizationManager.PaypassStatus _status;
            private string _message;
            private DateTime _resetDate;

            public AuthorizationManager.PaypassStatus Status
            {
                get { return _status; }
                set { _status = value; }
            }

            public string Message
            {
                get { return _message; }
                set { _message = value; }
            }

            public DateTime ResetDate
            {
                get { return _resetDate; }
                set { _resetDate = value; }
            }

            /// <summary>
            /// A fresh record reports status NA, an empty message and DateTime.MinValue as its
            /// reset date until these are assigned. Code that reads ResetDate can compare it with
            /// DateTime.MinValue to tell it was never set.
            /// </summary>
            public PaypassInfo()
            {
                this.Status = AuthorizationManager.PaypassStatus.NA;
                this.Message = String.Empty;
                this.ResetDate = DateTime.MinValue;
            }
        }

        /// <summary>
        /// Has no constructor, so a new instance reports State NotVerified (the enum's value 0),
        /// with ErrorCode and OperationsCount both 0.
        /// </summary>
        public class CupisStateInfo
        {
            private IdentificationState _state;
            private long _errorCode;
            private long _operationsCount;

            public IdentificationState State
            {
                get { return _state; }
                set { _state = value; }
            }

            public long ErrorCode
            {
                get { return _errorCode; }
                set { _errorCode = value; }
            }

            public long OperationsCount
            {
                get { return _operationsCount; }
                set { _operationsCount = value; }
            }

            public enum IdentificationState
            {
                NotVerified, // Не верифицирован
                PreliminaryVerified, // Предварительно верифицирован
                PreliminaryVerifiedWithError, // Предварительно верифицирован с ошибкой
                VerifiedByCasherButNotByCupis, // Верифицирован кассиром, но не верифицирован CUPIS
                ErrorCupis, // Ошибка CUPIS
                VerifiedByCupis, // Верифицирован CUPIS
                DeclinedByCupis, // Отклонен CUPIS
                ChangedByCasherCupisNotificationNeeded, // Изменен кассиром – требуется уведомление CUPIS
                UpdateError, // Ошибка обновления
                /// <summary>
                /// The first nine members take the implicit values 0 through 8, and LightVerified
                /// is pinned to 10. No member has the value 9, so casting 9 to this enum gives an
                /// unnamed value for which Enum.IsDefined returns false.
                /// </summary>
                LightVerified = 10 // Упрощенно верифицированный
            }
        }
    }
}
