/*
 * Turns completed API replies into typed result event args for four calls: account details,
 * translation availability, translation process status and sending account details. Each parser
 * reads args.Reply only when args.Error is null and validates attributes through BaseParser. On
 * any exception it logs the message and substitutes a Parse CallError that carries args.Url. The
 * account-details and send-details parsers write that error back into args.Error before building
 * their result. The two translation parsers start from a default result holding args.Error and
 * fill it in place, so fields set before a failure are kept.
 */
using System;
using System.Collections.Generic;
using Core.DL;
using Core.BL;
using static Core.BL.Managers.AuthorizationManager;

namespace Core.DAL
{
    public partial class AuthorizationManager
    {
        /// <summary>
        /// Builds AccountDetails from two optional id-to-text maps and a required account details
        /// dictionary whose fields are each optional. When args.Error is already set, no parsing
        /// happens, and the result carries null details and the incoming error.
        /// </summary>
        private GetAccountDetailsCompletedEventArgs ParseGetAccountDetailsCompleted(ApiCallCompletedEventArgs args)
        {
            AccountDetails details = null;

            try
            {
                if (args.Error == null)
                {

                    // Both maps are keyed by the numeric value of the reply's string keys, so the
                    // keys must parse as long.
                    Dictionary<long, string> info = new Dictionary<long, string>();
                    Dictionary<long, string> moreinfo = new Dictionary<long, string>();
                    if ((BaseParser.HasOptionalAttribute(args.Reply, ApiConstants.Attributes.Info, typeof(Dictionary<string, object>), ApiConstants.ApiNames.DepositInformation)))
                    {
                        foreach (KeyValuePair<string, object> pair in args.Reply[ApiConstants.Attributes.Info] as Dictionary<string, object>)
                        {
                            long Key;
                           // One unparsable key, such as "abc", throws and aborts the whole parse,
                           // so details end up null rather than partially filled.
                           if(!long.TryParse(pair.Key, out Key))
                              throw new Exception(string.Format(Resources.Languages.Translation.GetTranslation(25), pair.Key));

                            // A key of 0 is silently dropped from the info map only; the more-info
                            // loop below keeps key 0.
                            if (Key == 0) continue;
                            if (!(pair.Value is string)) throw new Exception(string.Format(Resources.Languages.Translation.GetTranslation(26), pair.Value));
                            // Duplicates are judged after parsing, so reply keys "7" and "07" both
                            // become 7, and the second one throws.
                            if (info.ContainsKey(Key)) throw new Exception(string.Format(Resources.Languages.Translation.GetTranslation(27), pair.Key));

                            info.Add(Key, Convert.ToString(pair.Value));
                        }
                    }
                    if ((BaseParser.HasOptionalAttribute(args.Reply, ApiConstants.Attributes.MoreInfo, typeof(Dictionary<string, object>), ApiConstants.ApiNames.DepositInformation)))
                    {
                        foreach (KeyValuePair<string, object> pair in args.Reply[ApiConstants.Attributes.MoreInfo] as Dictionary<string, object>)
                        {
                            long Key;
                            if (!long.TryParse(pair.Key, out Key))
                                throw new Exception(string.Format(Resources.Languages.Translation.GetTranslation(28), pair.Key));

                            if (!(pair.Value is string)) throw new Exception(string.Format(Resources.Languages.Translation.GetTranslation(29), pair.Value));
                            // Same numeric duplicate rule as the info map, for example "5" and
                            // "+5" collide.
                            if (moreinfo.ContainsKey(Key)) throw new Exception(string.Format(Resources.Languages.Translation.GetTranslation(30), pair.Key));

                            moreinfo.Add(Key, Convert.ToString(pair.Value));
                        }
                    }

                    // The object is created before the required account details entry is checked,
                    // so the catch must reset details to null when that check or any later step
                    // fails.
                    details = new AccountDetails(info, moreinfo);
                    object dicObj = null;
                    // The result of CheckAttribute is not tested; this check and the indexer on
                    // the next line are the only guard before dicObj is used, and any exception
                    // from either lands in the catch.
                    BaseParser.CheckAttribute(args.Reply, ApiConstants.Attributes.AccountDetails, typeof(Dictionary<string, object>), ApiConstants.ApiNames.AccountDetails);
                    dicObj = args.Reply[ApiConstants.Attributes.AccountDetails];

                    // Each field is assigned only when its optional attribute passes the check, so
                    // absent fields keep whatever AccountDetails sets by default.
                    if (BaseParser.HasOptionalAttribute(dicObj, ApiConstants.Attributes.Login, typeof(string), ApiConstants.ApiNames.AccountDetails))
                        details.Login = Convert.ToString((dicObj as Dictionary<string, object>)[ApiConstants.Attributes.Login]);

                    if (BaseParser.HasOptionalAttribute(dicObj, ApiConstants.Attributes.FirstName, typeof(string), ApiConstants.ApiNames.AccountDetails))
                        details.FirstName = Convert.ToString((dicObj as Dictionary<string, object>)[ApiConstants.Attributes.FirstName]);

                    if (BaseParser.HasOptionalAttribute(dicObj, ApiConstants.Attributes.SecondName, typeof(string), ApiConstants.ApiNames.AccountDetails))
                        details.SecondName = Convert.ToString((dicObj as Dictionary<string, object>)[ApiConstants.Attributes.SecondName]);

                    if (BaseParser.HasOptionalAttribute(dicObj, ApiConstants.Attributes.LastName, typeof(string), ApiConstants.ApiNames.AccountDetails))
                        details.LastName = Convert.ToString((dicObj as Dictionary<string, object>)[ApiConstants.Attributes.LastName]);

                    // The (long) cast unboxes, so the stored value must be a boxed long exactly; a
                    // boxed int would throw InvalidCastException and fail the whole parse.
                    if (BaseParser.HasOptionalAttribute(dicObj, ApiConstants.Attributes.IdCurrency, typeof(long), ApiConstants.ApiNames.AccountDetails))
                        details.IdCurrency = (long)(dicObj as Dictionary<string, object>)[ApiConstants.Attributes.IdCurrency];

                    if (BaseParser.HasOptionalAttribute(dicObj, ApiConstants.Attributes.Email, typeof(string), ApiConstants.ApiNames.AccountDetails))
                        details.Email = Convert.ToString((dicObj as Dictionary<string, object>)[ApiConstants.Attributes.Email]);

                    if (BaseParser.HasOptionalAttribute(dicObj, ApiConstants.Attributes.IdCountry, typeof(long), ApiConstants.ApiNames.AccountDetails))
                        details.IdCountry = (long)(dicObj as Dictionary<string, object>)[ApiConstants.Attributes.IdCountry];

                    if (BaseParser.HasOptionalAttribute(dicObj, ApiConstants.Attributes.City, typeof(string), ApiConstants.ApiNames.AccountDetails))
                        details.City = Convert.ToString((dicObj as Dictionary<string, object>)[ApiConstants.Attributes.City]);

                    if (BaseParser.HasOptionalAttribute(dicObj, ApiConstants.Attributes.Adress, typeof(string), ApiConstants.ApiNames.AccountDetails))
                        details.Adress = Convert.ToString((dicObj as Dictionary<string, object>)[ApiConstants.Attributes.Adress]);

                    // The number is cast straight to GenderEnum with no range check, so an
                    // undefined value such as 9 is stored as is.
                    if (BaseParser.HasOptionalAttribute(dicObj, ApiConstants.Attributes.Gender, typeof(long), ApiConstants.ApiNames.AccountDetails))
                        details.Gender = (AccountDetails.GenderEnum)(long)(dicObj as Dictionary<string, object>)[ApiConstants.Attributes.Gender];

                    // Only the value 1 means subscribed; 0, 2 or -1 all give false.
                    if (BaseParser.HasOptionalAttribute(dicObj, ApiConstants.Attributes.SubscribedToNews, typeof(long), ApiConstants.ApiNames.AccountDetails))
                        details.SubscribedToNews = (long)(dicObj as Dictionary<string, object>)[ApiConstants.Attributes.SubscribedToNews] == 1;

                    if (BaseParser.HasOptionalAttribute(dicObj, ApiConstants.Attributes.IdLang, typeof(long), ApiConstants.ApiNames.AccountDetails))
                        details.IdLang = (long)(dicObj as Dictionary<string, object>)[ApiConstants.Attributes.IdLang];

                    if (BaseParser.HasOptionalAttribute(dicObj, ApiConstants.Attributes.PhonePass, typeof(string), ApiConstants.ApiNames.AccountDetails))
                        details.PhonePass = Convert.ToString((dicObj as Dictionary<string, object>)[ApiConstants.Attributes.PhonePass]);

                    if (BaseParser.HasOptionalAttribute(dicObj, ApiConstants.Attributes.Phone, typeof(string), ApiConstants.ApiNames.AccountDetails))
                        details.Phone = Convert.ToString((dicObj as Dictionary<string, object>)[ApiConstants.Attributes.Phone]);

                    if (BaseParser.HasOptionalAttribute(dicObj, ApiConstants.Attributes.IdDocType, typeof(long), ApiConstants.ApiNames.AccountDetails))
                        details.IdDocType = (long)(dicObj as Dictionary<string, object>)[ApiConstants.Attributes.IdDocType];

                    if (BaseParser.HasOptionalAttribute(dicObj, ApiConstants.Attributes.SecondDocNumber, typeof(string), ApiConstants.ApiNames.AccountDetails))
                        details.SecondDocNumber = Convert.ToString((dicObj as Dictionary<string, object>)[ApiConstants.Attributes.SecondDocNumber]);
                }
            }
            catch (Exception ex)
            {
                Logging.Error(ex.Message);
                // The parse error replaces args.Error on the shared args object, so the caller's
                // args also reflects the failure after this returns.
                args.Error = new CallError(CallError.ErrorTypes.Parse, 2L, args.Url, ex.Message);
                details = null;
            }

            // The error is non-null in two cases: it came in already set, so details were never
            // parsed, or parsing failed and set details back to null.
            return new GetAccountDetailsCompletedEventArgs(details, args.Error);
        }
        
        /// <summary>
        /// Reads four required reply fields into a result that starts as UNKNOWN with empty
        /// strings.
        /// </summary>
        private CheckTranslationAvailableCompletedEventArgs ParseCheckTranslationAvailableCompleted(ApiCallCompletedEventArgs args)
        {
            // Starting from a prefilled result means a reply that already carries an error returns
            // UNKNOWN with that error and no field values.
            CheckTranslationAvailableCompletedEventArgs details = new CheckTranslationAvailableCompletedEventArgs(null, null, null, CheckTranslationAvailableCompletedEventArgs.ResponseType.UNKNOWN,  args.Error);

            try
            {
                if (args.Error == null)
                {
                    // Fields are read in the order Url, Key, Hash, Type; if Hash fails its check,
                    // Url and Key stay set on the returned object while Type remains UNKNOWN.
                    BaseParser.CheckAttribute(args.Reply, ApiConstants.Attributes.Url, typeof(string), ApiConstants.ApiNames.CheckTranslationAvailable);
                    details.Url = Convert.ToString(args.Reply[ApiConstants.Attributes.Url]);

                    BaseParser.CheckAttribute(args.Reply, ApiConstants.Attributes.Key, typeof(string), ApiConstants.ApiNames.CheckTranslationAvailable);
                    details.Key = Convert.ToString(args.Reply[ApiConstants.Attributes.Key]);

                    BaseParser.CheckAttribute(args.Reply, ApiConstants.Attributes.Hash, typeof(string), ApiConstants.ApiNames.CheckTranslationAvailable);
                    details.Hash = Convert.ToString(args.Reply[ApiConstants.Attributes.Hash]);

                    BaseParser.CheckAttribute(args.Reply, ApiConstants.Attributes.Type, typeof(long), ApiConstants.ApiNames.CheckTranslationAvailable);
                    // The numeric type is cast to the enum without a range check, so values
                    // outside ResponseType pass through unchanged.
                    details.Type = (CheckTranslationAvailableCompletedEventArgs.ResponseType)(long)args.Reply[ApiConstants.Attributes.Type];
                }
            }
            catch (Exception ex)
            {
                Logging.Error(ex.Message);
                // Unlike the account parsers, the error goes onto the result and args.Error is
                // left unchanged.
                details.Error = new CallError(CallError.ErrorTypes.Parse, 2L, args.Url, ex.Message);
            }

            return details;
        }

        /// <summary>
        /// Reads one required numeric status into a result that defaults to UNKNOWN and carries the
        /// incoming error.
        /// </summary>
        private CheckTranslationProcessCompletedEventArgs ParseCheckTranslationProcessCompleted(ApiCallCompletedEventArgs args)
        {
            CheckTranslationProcessCompletedEventArgs details = new CheckTranslationProcessCompletedEventArgs(CheckTranslationProcessCompletedEventArgs.ResponseStatus.UNKNOWN, args.Error);

            try
            {
                if (args.Error == null)
                {
                    BaseParser.CheckAttribute(args.Reply, ApiConstants.Attributes.Status, typeof(long), ApiConstants.ApiNames.CheckTranslationAvailable);
                    // As with the availability type, any long is accepted as a ResponseStatus
                    // value.
                    details.Status = (CheckTranslationProcessCompletedEventArgs.ResponseStatus)(long)args.Reply[ApiConstants.Attributes.Status];
                }
            }
            catch (Exception ex)
            {
                Logging.Error(ex.Message);
                details.Error = new CallError(CallError.ErrorTypes.Parse, 2L, args.Url, ex.Message);
            }

            return details;
        }

        /// <summary>
        /// Reads an optional status and an optional map of field name to message text; both are
        /// optional, so an empty reply yields status 0 and a null map.
        /// </summary>
        public SendAccountDetailsCompletedEventArgs ParseSendAccountDetailsCompleted(ApiCallCompletedEventArgs args)
        {
            // Status 0 stands for "not sent by the server" here, and it is also what a reply that
            // already carries an error gets.
            SendAccountDetailsCompletedEventArgs.StatusEnum status = (SendAccountDetailsCompletedEventArgs.StatusEnum)0;
            Dictionary<string, string> errorMessage = null;

            try
            {
                if (args.Error == null)
                {
                    if (BaseParser.HasOptionalAttribute(args.Reply, ApiConstants.Attributes.Status, typeof(long), ApiConstants.ApiNames.SendAccountDetails))
                        status = (SendAccountDetailsCompletedEventArgs.StatusEnum)(long)args.Reply[ApiConstants.Attributes.Status];

                    if (BaseParser.HasOptionalAttribute(args.Reply, ApiConstants.Attributes.Message, typeof(Dictionary<string, object>), ApiConstants.ApiNames.SendAccountDetails))
                    {
                        // The map is created only when the message attribute is present, so
                        // callers see null for "no messages" and an empty map for "messages
                        // present but none listed".
                        errorMessage = new Dictionary<string, string>();
                        foreach (KeyValuePair<string, object> pair in args.Reply[ApiConstants.Attributes.Message] as Dictionary<string, object>)
                        {
                            // A null or empty field name throws, which ends the loop with the
                            // entries read so far still in errorMessage.
                            if (string.IsNullOrEmpty(pair.Key))
                                throw new Exception(string.Format(Resources.Languages.Translation.GetTranslation(31), pair.Key));
                            // Each message value must already be a string; numbers or nested
                            // objects throw rather than being converted.
                            if (!(pair.Value is string)) throw new Exception(string.Format(Resources.Languages.Translation.GetTranslation(32), pair.Value));
                            if (errorMessage.ContainsKey(pair.Key)) throw new Exception(string.Format(Resources.Languages.Translation.GetTranslation(33), pair.Key));

                            errorMessage.Add(pair.Key, Convert.ToString(pair.Value));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logging.Error(ex.Message);
                // Neither status nor errorMessage is reset here, so a failed parse can still
                // return a status and a partly filled message map alongside the Parse error.
                args.Error = new CallError(CallError.ErrorTypes.Parse, 2L, args.Url, ex.Message);
            }

            // The result takes args.Error, so it holds either the incoming error or the parse
            // error written above.
            return new SendAccountDetailsCompletedEventArgs(status, errorMessage, args.Error);
        }
    }
}
