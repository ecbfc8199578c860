/*
 * Turns API replies about account documents and translation checks into result event-args objects
 * of Core.BL.Managers.AuthorizationManager. Each static task method awaits one call through
 * _me._as and hands the reply to a parse method, on either _me or a fresh instance. The parse
 * methods read optional reply attributes only when no call error is set. Any inconsistency thrown
 * while reading is logged and stored back on the passed-in args as a Parse CallError, so the
 * result carries both what was parsed and the error. The translation checks and
 * GetAccountDocsDetailsTaskAsync catch exceptions from the call and return an error result, while
 * the three send methods let them propagate.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Security;
using System.Threading;
using System.Threading.Tasks;


using Core.BL;
using Core.BL.Managers;
using Core.DL;

namespace Core.DAL
{
    public partial class AuthorizationManager
    {
        /// <summary>
        /// Builds the send-docs result from the reply status and a map of error messages keyed by
        /// name. When args.Error is already set nothing is read, and the result carries status
        /// Unknown, a null dictionary and that error.
        /// </summary>
        public Core.BL.Managers.AuthorizationManager.SendAccountDocsDetailsCompletedEventArgs ParseSendAccountDocsDetailsCompleted(ApiCallCompletedEventArgs args)
        {
            // Unknown stays when the status attribute is missing, so a reply without a status is
            // not read as any concrete outcome.
            Core.BL.Managers.AuthorizationManager.SendAccountDocsDetailsCompletedEventArgs.StatusEnum status =
                Core.BL.Managers.AuthorizationManager.SendAccountDocsDetailsCompletedEventArgs.StatusEnum.Unknown;
            // Null, not empty, means the reply had no errors attribute; an errors object with no
            // entries yields an empty dictionary instead.
            Dictionary<string, string> dict = null;

            try
            {
                if (args.Error == null)
                {
                    if (BaseParser.HasOptionalAttribute(args.Reply, R.String.jsonAttributeStatus, typeof(Int64),
                        R.String.jsonAttributeStatus))
                    {
                        // The boxed value is unboxed as Int64 before the enum cast, which is why
                        // the check above asks for Int64; a stored 1 becomes the StatusEnum member
                        // whose value is 1.
                        status = (Core.BL.Managers.AuthorizationManager.SendAccountDocsDetailsCompletedEventArgs.StatusEnum)(Int64)args.Reply[R.String.jsonAttributeStatus];
                    }

                    if (BaseParser.HasOptionalAttribute(args.Reply, R.String.jsonAttributeErrors,
                        typeof(Dictionary<string, object>), R.String.jsonAttributeStatus))
                    {
                        // Created before the loop, so if an entry throws, the entries added so far
                        // are still returned with the parse error, together with the status
                        // already read.
                        dict = new Dictionary<string, string>();

                        foreach (var item in args.Reply[R.String.jsonAttributeErrors] as Dictionary<string, object>)
                        {
                            // Each entry needs a non-empty key and a string value, and keys must
                            // be unique; the first breach stops the loop, and the remaining
                            // entries are not read.
                            if (string.IsNullOrEmpty(item.Key))
                            {
                                throw new Exception(string.Format(R.String.jsonAttributeErrors + " value '{0}' is empty",
                                    item.Key));
                            }

                            if (!(item.Value is string))
                            {
                                throw new Exception(string.Format("Value is not of string type '{0}'", item.Value));
                            }

                            if (dict.ContainsKey(item.Key))
                            {
                                throw new Exception(string.Format("Duplicate value for " +
                                    R.String.jsonAttributeErrors + " '{0}'", item.Key));
                            }

                            dict.Add(item.Key, Convert.ToString(item.Value));
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // After logging, the message replaces args.Error, so the caller's args object is
                // changed and the returned result reports a Parse error with code 2L and the
                // request URL.
                Logging.Error(e.Message);
                args.Error = new CallError(CallError.ErrorTypes.Parse, 2L,
                    args.Url, e.Message);
            }

            return new Core.BL.Managers.AuthorizationManager.SendAccountDocsDetailsCompletedEventArgs(status, dict, args.Error);
        }

        /// <summary>
        /// Builds AccountDocsDetails from the country id, the review-status texts per document id
        /// and the document type names. Details stays null on a prior call error or on any parse
        /// failure, since it is only constructed after every section has been read.
        /// </summary>
        Core.BL.Managers.AuthorizationManager.GetAccountDocsDetailsCompletedEventArgs ParseGetAccountDocsDetailsCompleted(
            ApiCallCompletedEventArgs args)
        {
            AccountDocsDetails details = null;

            try
            {
                if (args.Error == null)
                {
                    Dictionary<long, string> dictDocumentsReviewStatus = new Dictionary<long, string>();
                    // Defaults to 0 when the reply has no country id attribute.
                    long idCountry = 0;

                    if (BaseParser.HasOptionalAttribute(args.Reply, R.String.jsonAttributeIsCountryId, typeof(long),
                        R.String.jsonAttributeIsCountryId))
                        idCountry = (long)args.Reply[R.String.jsonAttributeIsCountryId];

                    if (BaseParser.HasOptionalAttribute(args.Reply, R.String.jsonAttributeCommentsValues,
                        typeof(Dictionary<string, object>), R.String.jsonAttributeCommentsValues))
                    {
                        foreach (var data in args.Reply[R.String.jsonAttributeCommentsValues] as
                            Dictionary<string, object>)
                        {
                            long id;

                            // JSON object keys arrive as strings, so each key is parsed into a
                            // long id; "12" gives 12, while "abc" throws and aborts the whole
                            // parse.
                            if (!long.TryParse(data.Key, out id))
                            {
                                throw new Exception(string.Format("Id is not valid type '{0}'", data.Key));
                            }

                            // Entries with id 0 are dropped before their value is checked, so
                            // {"0": 5} is accepted and ignored, whereas {"7": 5} throws because
                            // the value is not a string.
                            if (id != 0)
                            {
                                if (!(data.Value is string))
                                {
                                    throw new Exception(string.Format("Value is not of string type '{0}'", data.Value));
                                }

                                if (dictDocumentsReviewStatus.ContainsKey(id))
                                {
                                    throw new Exception(string.Format("Duplicate value for Id '{0}'", data.Key));
                                }

                                dictDocumentsReviewStatus.Add(id, Convert.ToString(data.Value));
                            }
                        }
                    }

                    // Unlike the review statuses above, a type id of 0 is kept here.
                    Dictionary<long, string> currDictDocumentsType = new Dictionary<long, string>();

                    if (BaseParser.HasOptionalAttribute(args.Reply, R.String.jsonAttributeDocTypesValues,
                        typeof(Dictionary<string, object>), R.String.jsonAttributeDocTypesValues))
                    {
                        foreach (var data in args.Reply[R.String.jsonAttributeDocTypesValues] as
                            Dictionary<string, object>)
                        {
                            long id;

                            if (!long.TryParse(data.Key, out id))
                            {
                                throw new Exception(string.Format("Id is not valid type '{0}'", data.Key));
                            }

                            if (!(data.Value is string))
                            {
                                throw new Exception(string.Format("Value is not of string type '{0}'", data.Value));
                            }

                            if (currDictDocumentsType.ContainsKey(id))
                            {
                                throw new Exception(string.Format("Duplicate value for Id '{0}'", data.Key));
                            }

                            currDictDocumentsType.Add(id, Convert.ToString(data.Value));
                        }
                    }

                    // Reached only if both sections parsed without throwing; a missing section
                    // gives an empty dictionary, not null.
                    details = new AccountDocsDetails(dictDocumentsReviewStatus, idCountry, currDictDocumentsType);
                }
            }
            catch (Exception e)
            {
                Logging.Error(e.Message);
                // Same handling as the send-docs parser: args.Error is overwritten, and the
                // returned result holds null details with this error.
                args.Error = new CallError(CallError.ErrorTypes.Parse, 2L,
                    args.Url, e.Message);
            }

            return new Core.BL.Managers.AuthorizationManager.GetAccountDocsDetailsCompletedEventArgs(details, args.Error);
        }

        /// <summary>
        /// Transport exceptions are logged and returned as an error result, as the parser cannot read
        /// a null reply.
        /// </summary>
        public static async Task<Core.BL.Managers.AuthorizationManager.CheckTranslationAvailableCompletedEventArgs>
            CheckTranslationAvailableTaskAsync(CancellationToken token, string sOldToken, long idTranslation,
            long idEvent, string LangIso3)
        {
            ApiCallCompletedEventArgs apiRes = null;

            try
            {
                apiRes = await _me._as.CheckTranslationAvailable(token,
                    sOldToken, idTranslation, idEvent, LangIso3);
            }
            catch (Exception ex)
            {
                CustDataManager.GetInstance().LogMessage("AuthorizationManager.CheckTranslationAvailableTaskAsync",
                    ex.Message, true);
                // With no reply there is no URL to report, so the error has a null URL; the three
                // data fields are null and the response type is UNKNOWN.
                return new Core.BL.Managers.AuthorizationManager.CheckTranslationAvailableCompletedEventArgs(null, null, null,
                    Core.BL.Managers.AuthorizationManager.CheckTranslationAvailableCompletedEventArgs.ResponseType.UNKNOWN,
                    new CallError(CallError.ErrorTypes.Parse, 2L, null, ex.Message));
            }

            // The parser runs outside the try, so an exception thrown by the parser itself is not
            // caught here.
            Core.BL.Managers.AuthorizationManager.CheckTranslationAvailableCompletedEventArgs args = _me.ParseCheckTranslationAvailableCompleted(apiRes);

            return args;
        }

        /// <summary>
        /// Awaits the translation-process check and parses the reply; if the call throws, the
        /// result has an UNKNOWN status and a Parse error instead.
        /// </summary>
        public static async Task<Core.BL.Managers.AuthorizationManager.CheckTranslationProcessCompletedEventArgs>
            CheckTranslationProcessTaskAsync(CancellationToken token, string sOldToken, long idEvent, long idTranslation,
            Core.BL.Managers.AuthorizationManager.CheckTranslationProcessCompletedEventArgs.TranslationWatchStatus watchStatus, 
            string key, string hash, string LangIso3)
        {
            ApiCallCompletedEventArgs apiRes;

            try
            {
                // The watch status enum is sent as its long value.
                apiRes = await _me._as.CheckTranslationProcess(token,
                    sOldToken, idEvent, idTranslation, (long)watchStatus, key, hash, LangIso3);
            }
            catch (Exception ex)
            {
                CustDataManager.GetInstance().LogMessage("AuthorizationManager.CheckTranslationProcessTaskAsync",
                    ex.Message, true);
                return new Core.BL.Managers.AuthorizationManager.CheckTranslationProcessCompletedEventArgs(
                    Core.BL.Managers.AuthorizationManager.CheckTranslationProcessCompletedEventArgs.ResponseStatus.UNKNOWN,
                    new CallError(CallError.ErrorTypes.Parse, 2L, null, ex.Message));
            }

            Core.BL.Managers.AuthorizationManager.CheckTranslationProcessCompletedEventArgs args = _me.ParseCheckTranslationProcessCompleted(apiRes);

            return args;
        }

        /// <summary>
        /// Fetches the account document details for the given token and language; if the call
        /// throws, the exception is logged and the result has null details.
        /// </summary>
        public static async Task<Core.BL.Managers.AuthorizationManager.GetAccountDocsDetailsCompletedEventArgs>
            GetAccountDocsDetailsTaskAsync(CancellationToken token, string sOldToken, string LangIso3)
        {
            ApiCallCompletedEventArgs apiRes = null;

            try
            {
                apiRes = await _me._as.GetAccountDocsDetailsTask(token, sOldToken, LangIso3);
            }
            catch (Exception ex)
            {
                CustDataManager.GetInstance().LogMessage("AuthorizationManager.GetAccountDocsDetailsTaskAsync",
                    ex.Message, true);
                // Matches the shape the parser returns on bad data, null details plus a Parse
                // error, except that the URL here is null.
                return new Core.BL.Managers.AuthorizationManager.GetAccountDocsDetailsCompletedEventArgs(null,
                    new CallError(CallError.ErrorTypes.Parse, 2L, null, ex.Message));
            }

            // Parse methods here are instance members, so a throwaway instance is created; if the
            // call threw, an error result was already returned above.
            Core.BL.Managers.AuthorizationManager.GetAccountDocsDetailsCompletedEventArgs args = new AuthorizationManager().ParseGetAccountDocsDetailsCompleted(apiRes);

            return args;
        }

        public static async Task<Core.BL.Managers.AuthorizationManager.SendAccountDetailsCompletedEventArgs>
            SendAccountDetailsTaskAsync(CancellationToken token, string sOldToken,
                AccountDetails accountDetails, string psw, string LangIso3)
        {
            // Unlike the methods above, exceptions from the call are not caught here and reach the
            // caller.
            ApiCallCompletedEventArgs apiRes = await _me._as.SendAccountDetailsTask(token, sOldToken, 
                accountDetails, psw, LangIso3);

            Core.BL.Managers.AuthorizationManager.SendAccountDetailsCompletedEventArgs args = _me.ParseSendAccountDetailsCompleted(apiRes);

            return args;
        }

        public static async Task<Core.BL.Managers.AuthorizationManager.SendAccountDocsDetailsCompletedEventArgs>
            SendAccountDocsDetailsTaskAsync(CancellationToken token, string sOldToken,
                AccountDocsDetails accountDocsDetails, List<string> lst, string psw, string LangIso3)
        {
            // No catch surrounds this call, so exceptions from it propagate to the caller; lst and
            // psw are passed on unchanged.
            ApiCallCompletedEventArgs apiRes = await _me._as.SendAccountDocsDetailsTask(token, sOldToken, 
                accountDocsDetails, lst, psw, LangIso3);

            // ParseSendAccountDocsDetailsCompleted reads only its argument and no instance state,
            // so a fresh instance gives the same result as _me would.
            Core.BL.Managers.AuthorizationManager.SendAccountDocsDetailsCompletedEventArgs args = new AuthorizationManager().ParseSendAccountDocsDetailsCompleted(apiRes);

            return args;
        }

        /// <summary>
        /// Same flow as SendAccountDetailsTaskAsync, but sends the current and new passwords
        /// through the other SendAccountDetailsTask overload. The reply goes through the same
        /// parser, and exceptions from the call are not caught.
        /// </summary>
        public static async Task<Core.BL.Managers.AuthorizationManager.SendAccountDetailsCompletedEventArgs>
            SendAccountDetailseTaskAsync(CancellationToken token, string sOldToken, string CurrentPassword,
                string NewPassword, AccountDetails AccountDetails, string LangIso3)
        {
            ApiCallCompletedEventArgs apiRes = await _me._as.SendAccountDetailsTask(token, sOldToken,
                CurrentPassword, NewPassword, AccountDetails, LangIso3);

            Core.BL.Managers.AuthorizationManager.SendAccountDetailsCompletedEventArgs args = _me.ParseSendAccountDetailsCompleted(apiRes);

            return args;
        }
    }
}
