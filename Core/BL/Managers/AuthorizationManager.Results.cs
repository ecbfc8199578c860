/*
 * Defines the result objects that AuthorizationManager's API calls hand back when they complete.
 * Each one derives from BaseApiCallCompletedEventArgs, whose constructor receives the CallError,
 * while the subclass holds the data specific to that call. The paypass results share a
 * PaypassStatus through CommonPaypassCompletedEventArgs, and the token results carry an AuthToken,
 * whose authorization state is computed from its value and expiry. Several results declare their
 * own status enums, and in some of them the zero value is not the "unknown" member.
 */
using System;
using System.Net.Http;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using Newtonsoft.Json.Linq;
using Core.DL;
using Newtonsoft.Json;

namespace Core.BL.Managers
{
    public static partial class AuthorizationManager
    {
        /// <summary>
        /// Common base for the paypass results, so a handler can read Status without knowing which
        /// paypass call finished.
        /// </summary>
        public class CommonPaypassCompletedEventArgs : BaseApiCallCompletedEventArgs
        {
            public PaypassStatus Status { get; private set; }
            public CommonPaypassCompletedEventArgs(PaypassStatus status, CallError error) : base(error)
            {
                Status = status;
            }
        }

        /// <summary>
        /// Adds the message text returned by a reset request to the shared paypass status.
        /// </summary>
        public class ResetPaypassCompletedEventArgs : CommonPaypassCompletedEventArgs
        {
            public string Message { get; private set; }
            public ResetPaypassCompletedEventArgs(PaypassStatus status, string message, CallError error) : base(status, error)
            {
                Message = message;
            }
        }

        /// <summary>
        /// Adds the date returned by a status check to the shared paypass status.
        /// </summary>
        public class CheckPaypassStatusCompletedEventArgs : CommonPaypassCompletedEventArgs
        {
            public DateTime ResetDate { get; private set; }
            public CheckPaypassStatusCompletedEventArgs(PaypassStatus status, DateTime resetDate, CallError error) : base(status, error)
            {
                ResetDate = resetDate;
            }
        }

        /// <summary>
        /// Same shape as the reset result but a separate type, so handlers for the two calls are
        /// not interchangeable.
        /// </summary>
        public class GetPaypassCompletedEventArgs : CommonPaypassCompletedEventArgs
        {
            public string Message { get; private set; }
            public GetPaypassCompletedEventArgs(PaypassStatus status, string message, CallError error) : base(status, error)
            {
                Message = message;
            }
        }

        /// <summary>
        /// Holds the token and the account info from the same reply in public fields; either may be
        /// null when the call fails.
        /// </summary>
        public class GetTokenCompletedEventArgs : BaseApiCallCompletedEventArgs
        {
            public AuthToken Reply;
            public AccountInfo Info;
            public GetTokenCompletedEventArgs(AuthToken token, AccountInfo info, CallError error): base(error)
            {
                Reply = token;
                Info = info;
            }
        }

        /// <summary>
        /// Holds the result of an availability check as a URL, key and hash, plus the kind of
        /// response.
        /// </summary>
        public class CheckTranslationAvailableCompletedEventArgs : BaseApiCallCompletedEventArgs
        {
            /// <summary>
            /// UNKNOWN is 0, so a new or default instance reports UNKNOWN until Type is set.
            /// </summary>
            public enum ResponseType
            {
                UNKNOWN = 0,
                UNAS = 1,
                PERFORM = 2
            }

            private string key;
            private string hash;
            private ResponseType type;

            public string Key
            {
                get { return key; }
                set { key = value; }
            }

            public string Hash
            {
                get { return hash; }
                set { hash = value; }
            }

            public ResponseType Type
            {
                get { return type; }
                set { type = value; }
            }

            /// <summary>
            /// Parameters share their names with the properties, so the this. prefix is what stores
            /// them; without it, each line would assign a parameter to itself.
            /// </summary>
            public CheckTranslationAvailableCompletedEventArgs(string Url, string Key, string Hash, ResponseType Type, CallError error)
                : base(error)
            {
                // Url is not declared in this class, so this assigns a member inherited from
                // BaseApiCallCompletedEventArgs.
                this.Url = Url; ;
                this.Key = Key;
                this.Hash = Hash;
                this.Type = Type;
            }
        }

        /// <summary>
        /// Carries only the availability status of a translation process; the nested
        /// TranslationWatchStatus enum is declared here but not stored by this class.
        /// </summary>
        public class CheckTranslationProcessCompletedEventArgs : BaseApiCallCompletedEventArgs
        {
            /// <summary>
            /// Failures are negative (-3 to -1), so a check such as Status &gt; 0 picks out
            /// AVAILABLE alone. default(ResponseStatus) is NOT_AVAILABLE (0), not UNKNOWN (-3).
            /// </summary>
            public enum ResponseStatus
            {
                UNKNOWN = -3,
                CLOSED_FOR_ACCOUNT = -2,
                WRONG_KEY = -1,
                NOT_AVAILABLE = 0,
                AVAILABLE = 1
            }

            public enum TranslationWatchStatus
            {
                UNKNOWN = 0,
                WATCHING = 1,
                STOPPED_BY_USER = 2,
                STOPPED_BY_UNACTIVITY = 3
            }

            private ResponseStatus status;

            public ResponseStatus Status
            {
                get { return status; }
                set { status = value; }
            }

            /// <summary>
            /// this. is required because the parameter Status hides the property of the same name.
            /// </summary>
            public CheckTranslationProcessCompletedEventArgs(ResponseStatus Status, CallError error)
                : base(error)
            {
                this.Status = Status;
            }
        }
        /// <summary>
        /// Result of checking an existing token; Reply may be null when the error is set.
        /// </summary>
        public class CheckTokenCompletedEventArgs : BaseApiCallCompletedEventArgs
        {
            public AuthToken Reply;

            public CheckTokenCompletedEventArgs(AuthToken token, CallError error) : base(error)
            {
                Reply = token;
            }
        }

        /// <summary>
        /// Result of a renewal that returns only the new token.
        /// </summary>
        public class RenewTokenCompletedEventArgs : BaseApiCallCompletedEventArgs
        {
            public AuthToken Reply;

            public RenewTokenCompletedEventArgs(AuthToken token, CallError error) : base(error)
            {
                Reply = token;
            }
        }

        /// <summary>
        /// Renewal that also returns account info; it names the token field Token, where the other
        /// token results use Reply.
        /// </summary>
        public class RenewTokenWithInfoCompletedEventArgs : BaseApiCallCompletedEventArgs
        {
            public AuthToken Token;

            public AccountInfo Info;

            public RenewTokenWithInfoCompletedEventArgs(AuthToken token, AccountInfo info, CallError error)
                : base(error)
            {
                Token = token;

                Info = info;
            }
        }

        /// <summary>
        /// Wraps the AccountInfo reply; it is null or unused when the call reports an error.
        /// </summary>
        public class GetAccountInfoCompletedEventArgs : BaseApiCallCompletedEventArgs
        {
            public AccountInfo Reply;

            public GetAccountInfoCompletedEventArgs(AccountInfo reply, CallError error) : base(error)
            {
                Reply = reply;
            }
        }

        /// <summary>
        /// Wraps the AccountDetails reply of the details request.
        /// </summary>
        public class GetAccountDetailsCompletedEventArgs : BaseApiCallCompletedEventArgs
        {
            public AccountDetails Reply;

            public GetAccountDetailsCompletedEventArgs(AccountDetails reply, CallError error) : base(error)
            {
                Reply = reply;
            }
        }

        /// <summary>
        /// Wraps the AccountDocsDetails reply of the documents request.
        /// </summary>
        public class GetAccountDocsDetailsCompletedEventArgs : BaseApiCallCompletedEventArgs
        {
            public AccountDocsDetails Reply;

            public GetAccountDocsDetailsCompletedEventArgs(AccountDocsDetails reply, CallError error) : base(error)
            {
                Reply = reply;
            }
        }

        /// <summary>
        /// Result of submitting account details: an overall status plus per-field error messages.
        /// </summary>
        public class SendAccountDetailsCompletedEventArgs : BaseApiCallCompletedEventArgs
        {
            /// <summary>
            /// Fail is 0 and Ok is 1, so an unset Status reads as Fail.
            /// </summary>
            public enum StatusEnum { Fail, Ok };

            private Dictionary<string, string> errors;
            private StatusEnum status;

            /// <summary>
            /// The setter is protected, so only this class or a subclass can swap the dictionary.
            /// Callers can still change its contents, and it is null if null was passed in.
            /// </summary>
            public Dictionary<string, string> Errors
            {
                get { return errors; }
                protected set { errors = value; }
            }
            public StatusEnum Status
            {
                get { return status; }
                set { status = value; }
            }

            public SendAccountDetailsCompletedEventArgs(StatusEnum Status, Dictionary<string, string> Errors, CallError error) : base(error)
            {
                this.Status = Status;
                this.Errors = Errors;
            }
        }

        /// <summary>
        /// Holds the validity status reported for a card.
        /// </summary>
        public class GetCardValidStatusCompletedEventArgs : BaseApiCallCompletedEventArgs
        {
            /// <summary>
            /// Unknown is 0, so a default instance reports Unknown. The other values are distinct
            /// outcomes, not flags, and cannot be combined.
            /// </summary>
            public enum StatusEnum
            {
                Unknown = 0,
                Blocked = 1,
                Replaced = 2,
                NotFound = 3,
                AdminCard = 4,
                UserCard = 5,
                NotActivated = 6,
                EmptyPhoneNumber = 7
            };

            private StatusEnum status;
            
            public StatusEnum Status
            {
                get
                {
                    return status;
                }
                set
                {
                    status = value;
                }
            }

            public GetCardValidStatusCompletedEventArgs(StatusEnum Status, CallError error): base(error)
            {
                this.Status = Status;
            }
        }

        /// <summary>
        /// Holds the list of extra menu entries returned by the server.
        /// </summary>
        public class GetAdditionalMenuContentCompletedEventArgs : BaseApiCallCompletedEventArgs
        {
            /// <summary>
            /// One menu entry: a display name, a key and a numeric position.
            /// </summary>
            public class AdditionalMenuItem
            {
                private string name;
                private string key;
                private long order;

                public string Name
                {
                    get
                    {
                        return name;
                    }

                    set
                    {
                        name = value;
                    }
                }

                public string Key
                {
                    get
                    {
                        return key;
                    }

                    set
                    {
                        key = value;
                    }
                }

                /// <summary>
                /// Order is a long used for position. Nothing here sorts the list by it, so the
                /// list keeps the order in which it was built.
                /// </summary>
                public long Order
                {
                    get
                    {
                        return order;
                    }

                    set
                    {
                        order = value;
                    }
                }
            }

            private List<AdditionalMenuItem> additionalMenuItems;

            /// <summary>
            /// The list passed to the constructor is stored as is, not copied, so later changes by
            /// the caller show through.
            /// </summary>
            public List<AdditionalMenuItem> AdditionalMenuItems
            {
                get
                {
                    return additionalMenuItems;
                }

                set
                {
                    additionalMenuItems = value;
                }
            }

            public GetAdditionalMenuContentCompletedEventArgs(List<AdditionalMenuItem> AdditionalMenuItems, CallError Error)
                : base(Error)
            {
                this.AdditionalMenuItems = AdditionalMenuItems;
            }
        }

        /// <summary>
        /// Holds the title and body text of a single extra menu page.
        /// </summary>
        public class GetAdditionalMenuPageCompletedEventArgs : BaseApiCallCompletedEventArgs
        {
            private string text;
            private string title;

            public string Text
            {
                get
                {
                    return text;
                }

                set
                {
                    text = value;
                }
            }

            public string Title
            {
                get
                {
                    return title;
                }

                set
                {
                    title = value;
                }
            }

            /// <summary>
            /// Title is assigned before Text; these are plain field stores, so the order has no
            /// effect.
            /// </summary>
            public GetAdditionalMenuPageCompletedEventArgs(string Text, string Title, CallError Error)
                : base(Error)
            {
                this.Title = Title;
                this.Text = Text;
            }
        }

        /// <summary>
        /// Holds the outcome of registering a user card.
        /// </summary>
        public class RegisterUserCardCompletedEventArgs : BaseApiCallCompletedEventArgs
        {
            /// <summary>
            /// Error is 0, so a default instance reads as Error, not Unknown (-1); only Registered
            /// (1) means success.
            /// </summary>
            public enum StatusEnum
            {
                Unknown = -1,
                Error = 0,
                Registered = 1
            }

            private StatusEnum status;

            public StatusEnum Status
            {
                get
                {
                    return status;
                }
                set
                {
                    status = value;
                }
            }

            public RegisterUserCardCompletedEventArgs(StatusEnum Status, CallError error) : base(error)
            {
                this.Status = Status;
            }
        }

        /// <summary>
        /// Same shape as the account-details submit result, with an extra Unknown member.
        /// </summary>
        public class SendAccountDocsDetailsCompletedEventArgs : BaseApiCallCompletedEventArgs
        {
            /// <summary>
            /// Fail and Ok take 0 and 1 implicitly, while Unknown is -1, so default(StatusEnum) is
            /// Fail, not Unknown.
            /// </summary>
            public enum StatusEnum { Fail, Ok, Unknown = -1 };

            private Dictionary<string, string> errors;
            private StatusEnum status;

            public Dictionary<string, string> Errors
            {
                get { return errors; }
                protected set { errors = value; }
            }
            public StatusEnum Status
            {
                get { return status; }
                set { status = value; }
            }

            public SendAccountDocsDetailsCompletedEventArgs(StatusEnum Status, Dictionary<string, string> Errors, CallError error) : base(error)
            {
                this.Status = Status;
                this.Errors = Errors;
            }
        }

        /// <summary>
        /// Bearer of the auth token string and its expiry. Value and Expiration are public fields,
        /// so any holder can change them without going through Clear.
        /// </summary>
        public class AuthToken
        {
            public string Value;
            public DateTime Expiration;
            private string authId;

            public string AuthId
            {
                get
                {
                    return authId;
                }

                set
                {
                    authId = value;
                }
            }

            /// <summary>
            /// Computed on every read and never cached. Example: with Expiration at 10:00, a read
            /// at 09:59 with Value "abc" gives true, a read at 10:00 gives false, and an empty or
            /// null Value always gives false. The comparison uses local time from DateTime.Now.
            /// </summary>
            public bool IsAuthorized
            {
                get
                {
                    return Expiration > DateTime.Now && !string.IsNullOrEmpty(Value);
                }
            }

            /// <summary>
            /// AuthId is optional and defaults to null.
            /// </summary>
            public AuthToken(string value, DateTime expiration, string AuthId = null)
            {
                Value = value;
                Expiration = expiration;
                this.AuthId = AuthId;
            }

            /// <summary>
            /// Sets Value to empty and Expiration to the current moment, which makes IsAuthorized
            /// false on both counts. AuthId is not cleared, so it survives Clear.
            /// </summary>
            public void Clear()
            {
                Value = "";
                Expiration = DateTime.Now;
            }
        }

    }
}
