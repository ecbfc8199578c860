/*
 * Turns raw API replies from a payment-systems source into typed result objects for payment forms,
 * form submission, SMS codes, captcha refresh and the lists of deposit and withdraw systems. Each
 * public static entry point awaits a call on the shared instance's `_mSource`, then hands the
 * `ApiCallCompletedEventArgs` to a parse or check helper that reads optional keys from
 * `args.Reply` through `BaseParser.HasOptionalAttribute`. When a helper throws, it logs the
 * message and replaces `args.Error` with a Parse `CallError`, and the result built afterwards
 * carries that error. The single shared instance is built in the static constructor, so every
 * caller goes through one source object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Core.BL;
using Core.BL.Managers;
using Core.DL;
using static Core.BL.Managers.PaymentSystemsManager;
// ReSharper disable RedundantStringFormatCall
// ReSharper disable RedundantCast
// ReSharper disable ConvertIfStatementToSwitchStatement

namespace Core.DAL {
    /// <summary>
    /// Entry points are static and delegate to the private `_me` instance, so callers never
    /// construct this class.
    /// </summary>
    public class PaymentSystemsManager {
        /// <summary>
        /// Source of every API call made here; assigned once in the constructor and never replaced.
        /// </summary>
        private readonly PaymentSystemsSource _mSource;
        /// <summary>
        /// Shared instance used by all static entry points; protected, so derived types can reach
        /// it as well.
        /// </summary>
        protected static PaymentSystemsManager _me;
        /// <summary>
        /// Runs once, before any static member is first used, so `_me` and its source exist before
        /// the first `*TaskAsync` call awaits on them.
        /// </summary>
        static PaymentSystemsManager() {
            _me = new PaymentSystemsManager();
        }
        /// <summary>
        /// Protected, so only this class and derived types can create instances.
        /// </summary>
        protected PaymentSystemsManager() {
            _mSource = new PaymentSystemsSource();
        }
        /// <summary>
        /// Defaults mean "paypass required, no params, delay -60". Only a reply carrying a
        /// `validationParams` dictionary switches the requirement off and fills the params. If
        /// anything throws, the out values keep whatever was set before the failure and
        /// `args.Error` becomes a Parse error.
        /// </summary>
        private void CheckPayPass(ApiCallCompletedEventArgs args, out bool isPaypassRequired, out Dictionary<string, string> validationParams, out long nextOperationDelay) {
            isPaypassRequired = true;
            validationParams = new Dictionary<string, string>();
            nextOperationDelay = -60;
            try {
                if (BaseParser.HasOptionalAttribute(args.Reply, "validationParams", typeof(Dictionary<string, object>), "")) {
                    isPaypassRequired = false;
                    foreach(KeyValuePair<string, object> item in (Dictionary<string, object>) args.Reply["validationParams"]) {
                        // `Convert.ToString` turns a null value into an empty string, so a param
                        // sent as null is stored as "" rather than dropped.
                        validationParams.Add(item.Key,Convert.ToString(item.Value));
                    }
                    if (BaseParser.HasOptionalAttribute(args.Reply, "nextOperationDelay", typeof(long), ""))
                    {
                        // Read only inside the `validationParams` branch, so a delay sent without
                        // params is ignored and stays -60. The unboxing cast needs a boxed long;
                        // any other numeric type throws and lands in the catch below.
                        nextOperationDelay = (long) args.Reply["nextOperationDelay"];
                    }
                }
            } catch (Exception ex) {
                Logging.Error(ex.Message);
                args.Error = new CallError(CallError.ErrorTypes.Parse, 2, args.Url, ex.Message);
            }

        }

        /// <summary>
        /// With no prior error, the whole reply is parsed by `CommonForm.Parse`. With an existing
        /// error, the form is null and that error is passed through unchanged. `CheckResponse` also
        /// calls this for replies that contain a `NextForm` entry.
        /// </summary>
        public static CommonGetFormCompletedEventArgs ParseCommonFormCompleted(ApiCallCompletedEventArgs args) {
            CommonGetFormCompletedEventArgs result;
            try {
                if (args.Error == null) {
                    result = new CommonGetFormCompletedEventArgs(CommonForm.Parse(args.Reply), args.Error);
                } else {
                    result = new CommonGetFormCompletedEventArgs(null, args.Error);
                }

            } catch (Exception ex) {
                Logging.Error(ex.Message);
                // `args.Error` is overwritten so the caller, who holds the same `args`, sees the
                // parse failure too, not only the returned result.
                args.Error = new CallError(CallError.ErrorTypes.Parse, 2, args.Url, ex.Message);
                result = new CommonGetFormCompletedEventArgs(null, args.Error);
            }

            return result;
        }

        /// <summary>
        /// Requests an SMS code for the form, then interprets the reply with `CheckSmsResponse`;
        /// the phone number it extracts is what ends up as the result's message.
        /// </summary>
        internal static async Task<GetSmsOperationEventArgs> TryGetSmsTask(
            CancellationToken token,
            string sLangIso3,
            CommonForm form,
            string sAccessToken
        ) {
            bool success = false;
            string message = string.Empty;
            ApiCallCompletedEventArgs apiCallResult = await _me._mSource.GetSmsCode(token, sLangIso3, form,
                sAccessToken);
            // `success` stays false unless the reply explicitly reports success, so a missing or
            // malformed reply reads as failure.
            _me.CheckSmsResponse(apiCallResult, out success, out message);
            return new GetSmsOperationEventArgs(
                success,
                message,
                apiCallResult.Error
            );
        }

        /// <summary>
        /// `success` is true only when the reply's `success` value is the long 0; for example 0
        /// gives true and 1 gives false. The phone number is read only when a `success` key exists.
        /// `args.Error` is not checked first, so an errored call is judged only by its reply
        /// contents.
        /// </summary>
        private void CheckSmsResponse(ApiCallCompletedEventArgs args, out bool success, out string phoneNumber) {
            success = false;
            phoneNumber = string.Empty;
            try {
                if (BaseParser.HasOptionalAttribute(args.Reply, "success", typeof(long), "")) {
                    success = (long) args.Reply["success"] == 0L;
                    if (BaseParser.HasOptionalAttribute(args.Reply, "phoneNumber", typeof(string), "")) {
                        phoneNumber = Convert.ToString(args.Reply["phoneNumber"]);
                    }
                }
            } catch (Exception ex) {
                Logging.Error(ex.Message);
                args.Error = new CallError(CallError.ErrorTypes.Parse, 2, args.Url, ex.Message);
            }
        }

        /// <summary>
        /// Interprets the reply to a submitted form. An empty reply means paypass is required.
        /// Otherwise an `errorMessage` or a `NextForm` implies it, unless an explicit
        /// `isPaypassRequired` flag decides. For example, `{errorMessage:"x", isPaypassRequired:0}`
        /// yields false with message "x".
        /// </summary>
        private void CheckResponse(
            ApiCallCompletedEventArgs args,
            out bool isPaypassRequired,
            out string message,
            out Dictionary<string, string> validationParams,
            out CommonGetFormCompletedEventArgs spxCallResult
        ) {
            isPaypassRequired = false;
            message = null;
            validationParams = new Dictionary<string, string>();
            spxCallResult = null;
            try {
                // A reply with no keys at all is taken as a request for paypass; nothing else is
                // read from it.
                if (args.Reply.Keys.Count == 0) {
                    isPaypassRequired = true;
                } else {
                    if (BaseParser.HasOptionalAttribute(args.Reply, "errorMessage", typeof(string), "")) {
                        message = Convert.ToString(args.Reply["errorMessage"]);
                    }

                    if (BaseParser.HasOptionalAttribute(args.Reply, "NextForm", typeof(List<object>), "")) {
                        // The whole reply is parsed as the next form. If `args.Error` was already
                        // set, this still returns a non-null result carrying a null form, which
                        // counts toward `isPaypassRequired` below.
                        spxCallResult = ParseCommonFormCompleted(args);
                    }

                    // Inferred default, set before the explicit flag is checked so that the flag,
                    // when present, overrides it. A flag of 1 means true and any other long means
                    // false.
                    isPaypassRequired = message != null || spxCallResult != null;
                    if (BaseParser.HasOptionalAttribute(args.Reply, "isPaypassRequired", typeof(long), "")) {
                        isPaypassRequired = (long) args.Reply["isPaypassRequired"] == 1L;
                    }

                    if (BaseParser.HasOptionalAttribute(args.Reply, "validationParams", typeof(Dictionary<string, object>), "")) {
                        // The `as` cast gives null for a non-dictionary value, and iterating null
                        // throws a `NullReferenceException`, which is caught below.
                        foreach (KeyValuePair<string, object> item in (
                            args.Reply["validationParams"] as Dictionary<string, object>)
                        ) {
                            validationParams.Add(item.Key, Convert.ToString(item.Value));
                        }
                    }

                    if (BaseParser.HasOptionalAttribute(args.Reply, "validationParams", typeof(Dictionary<string, object>),
                        "")) {
                        foreach (KeyValuePair<string, object> keyValuePair in (Dictionary<string, object>) args.Reply[
                            "validationParams"]) {
                            // Indexer assignment replaces an entry whose key is already present
                            // instead of throwing as `Add` would.
                            validationParams[keyValuePair.Key] = Convert.ToString(keyValuePair.Value);
                        }
                    }
                }
            } catch (Exception ex) {
                // Out values already set before the failure are kept; only `args.Error` changes.
                Logging.Error(ex.Message);
                args.Error = new CallError(CallError.ErrorTypes.Parse, 2, args.Url, ex.Message);
            }
        }

        /// <summary>
        /// Builds the deposit list only when the call itself succeeded; otherwise the list is null.
        /// A successful reply without `paymentSystems` yields an empty list, not null. Each entry's
        /// key becomes the system id, and the reply's `minWithdrawValue` is stored as `MinDeposit`.
        /// </summary>
        private GetAvailableDepositSystemsCompletedEventArgs PrepareAvailableDepositSystemsResult(
            ApiCallCompletedEventArgs args
        ) {
            Dictionary<string, CommonPaymentSystem> paymentSystems = null;
            if (args.Error == null) {
                try {
                    paymentSystems = new Dictionary<string, CommonPaymentSystem>();
                    if (BaseParser.HasOptionalAttribute(args.Reply, "paymentSystems", typeof(Dictionary<string, object>), "")
                    ) {
                        string _scope_paymentSystemId;
                        string _scope_errorMessage;
                        foreach (KeyValuePair<string, object> item in (
                            args.Reply["paymentSystems"] as Dictionary<string, object>)
                        ) {
                            _scope_paymentSystemId = item.Key;
                            CommonPaymentSystem paymentSystem =
                                new CommonPaymentSystem(_scope_paymentSystemId, null, null);
                            // The entry's id goes into the error text handed to each attribute
                            // check for that entry.
                            _scope_errorMessage = string.Format("Response error. parameter: {0}", _scope_paymentSystemId);
                            if (BaseParser.HasOptionalAttribute(item.Value, "minWithdrawValue", typeof(double), _scope_errorMessage)) {
                                paymentSystem.MinDeposit =
                                    Convert.ToDouble(
                                        (item.Value as Dictionary<string, object>)["minWithdrawValue"]);
                            }

                            if (BaseParser.HasOptionalAttribute(item.Value, "name", typeof(string), _scope_errorMessage)) {
                                paymentSystem.Name =
                                    Convert.ToString((item.Value as Dictionary<string, object>)["name"]);
                            }

                            if (BaseParser.HasOptionalAttribute(item.Value, "order", typeof(long), _scope_errorMessage)) {
                                paymentSystem.Order =
                                    (long) (item.Value as Dictionary<string, object>)["order"];
                            }

                            if (BaseParser.HasOptionalAttribute(item.Value, "commission", typeof(double), _scope_errorMessage))
                            {
                                paymentSystem.Commission =
                                        Convert.ToDouble((item.Value as Dictionary<string, object>)["commission"]);
                            }

                            // `Add` throws on a repeated key, but keys come from the reply
                            // dictionary and so are already distinct.
                            paymentSystems.Add(_scope_paymentSystemId, paymentSystem);
                        }

                        // Sorts ascending by `Order` and rebuilds the dictionary keyed by each
                        // system's `Id`. For example, orders a:3 and b:1 come out as b, then a.
                        // `ToDictionary` throws if two systems share an `Id`, and that is caught
                        // below.
                        paymentSystems = paymentSystems.Values.OrderBy(a => a.Order).ToDictionary(a => a.Id);
                    }
                } catch (Exception ex) {
                    Logging.Error(ex.Message);
                    args.Error = new CallError(CallError.ErrorTypes.Parse, 2, args.Url, ex.Message);
                    // A partly built list is dropped, so the caller gets null together with the
                    // parse error.
                    paymentSystems = null;
                }
            }

            return new GetAvailableDepositSystemsCompletedEventArgs(paymentSystems, args.Error);
        }

        /// <summary>
        /// Returns the captcha image text and its `crypt` value, both left unset when the call
        /// failed or the keys are absent.
        /// </summary>
        public static RefreshCaptchaEventArgs ParseRefreshCaptcha(ApiCallCompletedEventArgs args) {
            var returnValue = new RefreshCaptchaEventArgs(args.Error);
            try {
                if (args.Error == null) {
                    if (BaseParser.HasOptionalAttribute(args.Reply, "imageContent", typeof(string), "")) {
                        
                        string imageBase64 = Convert.ToString(args.Reply["imageContent"]);
                        // Strips a data-URI prefix by keeping the text after the last "base64,".
                        // For example, "data:image/png;base64,AAAA" becomes "AAAA". Because empty
                        // pieces are removed, a value ending in "base64," keeps the text before it
                        // instead.
                        if (imageBase64.Contains("base64,")) {
                            returnValue.ImageBase64 = imageBase64.Split(new[] {"base64,"}, StringSplitOptions.RemoveEmptyEntries).LastOrDefault();
                        } else {
                            returnValue.ImageBase64 = imageBase64;
                        }
                    }

                    if (BaseParser.HasOptionalAttribute(args.Reply, "crypt", typeof(string), "")) {
                        returnValue.Crypt = Convert.ToString(args.Reply["crypt"]);
                    }

                }
            } catch (Exception ex) {
                Logging.Error(ex.Message);
                args.Error = new CallError(CallError.ErrorTypes.Parse, 2, args.Url, ex.Message);
            }

            return returnValue;
        }

        /// <summary>
        /// Same parsing as the deposit list, but `minWithdrawValue` goes to `MinWithdraw`. A
        /// top-level `isPaypassRequired` flag is also read and stamped onto every system, and the
        /// reply's message and `nextOperationDelay` are returned alongside. With a prior error, the
        /// list is null and `Message` and `NextOperationDelay` keep their defaults.
        /// </summary>
        private GetAvailableWithdrawSystemsCompletedEventArgs PrepareAvailableWithdrawSystemsResult(ApiCallCompletedEventArgs args) {
            Dictionary<string, CommonPaymentSystem> paymentSystems = null;
            string msg = null;
            // Default delay, kept unless the reply has both an `isPaypassRequired` flag and a
            // `nextOperationDelay` value.
            long nextOperationDelay = -60;
            if (args.Error == null) {
                try {
                    paymentSystems = new Dictionary<string, CommonPaymentSystem>();
                    bool isPaypassRequired = false;
                    if (BaseParser.HasOptionalAttribute(args.Reply, "isPaypassRequired", typeof(long), "")) {
                        isPaypassRequired = (long) args.Reply["isPaypassRequired"] == 1L;
                        // A flag of 10 does not make paypass required (only 1 does), but it is the
                        // only value for which the reply's message is captured.
                        if ((long) args.Reply["isPaypassRequired"] == 10L) {
                            if (BaseParser.HasOptionalAttribute(args.Reply, "message", typeof(string), "")) {
                                msg = Convert.ToString(args.Reply["message"]);
                            }
                        }

                        if (BaseParser.HasOptionalAttribute(args.Reply, "nextOperationDelay", typeof(long),
                            "")) {
                            nextOperationDelay = (long) args.Reply["nextOperationDelay"];
                        }
                    }

                    if (BaseParser.HasOptionalAttribute(args.Reply, "paymentSystems", typeof(Dictionary<string, object>), "")
                    ) {
                        string _scope_paymentSystemId;
                        string _scope_errorMessage;
                        foreach (KeyValuePair<string, object> item in (
                            args.Reply["paymentSystems"] as Dictionary<string, object>)
                        ) {
                            _scope_paymentSystemId = item.Key;
                            CommonPaymentSystem paymentSystem =
                                new CommonPaymentSystem(_scope_paymentSystemId, null, null);
                            _scope_errorMessage = string.Format("Response error. parameter: {0}", _scope_paymentSystemId);
                            if (BaseParser.HasOptionalAttribute(item.Value, "minWithdrawValue", typeof(double), _scope_errorMessage)) {
                                paymentSystem.MinWithdraw =
                                    Convert.ToDouble(
                                        (item.Value as Dictionary<string, object>)["minWithdrawValue"]);
                            }

                            if (BaseParser.HasOptionalAttribute(item.Value, "name", typeof(string), _scope_errorMessage)) {
                                paymentSystem.Name =
                                    Convert.ToString((item.Value as Dictionary<string, object>)["name"]);
                            }

                            if (BaseParser.HasOptionalAttribute(item.Value, "order", typeof(long), _scope_errorMessage)) {
                                paymentSystem.Order =
                                    (long) (item.Value as Dictionary<string, object>)["order"];
                            }

                            if (BaseParser.HasOptionalAttribute(item.Value, "commission", typeof(double), _scope_errorMessage))
                            {
                                paymentSystem.Commission =
                                        Convert.ToDouble((item.Value as Dictionary<string, object>)["commission"]);
                            }

                            // Every system in one reply gets the same flag, taken from the reply's
                            // top level.
                            paymentSystem.IsPaypassRequired = isPaypassRequired;
                            paymentSystems.Add(_scope_paymentSystemId, paymentSystem);
                        }

                        paymentSystems = paymentSystems.Values.OrderBy(a => a.Order).ToDictionary(a => a.Id);
                    }
                } catch (Exception ex) {
                    Logging.Error(ex.Message);
                    args.Error = new CallError(CallError.ErrorTypes.Parse, 2, args.Url, ex.Message);
                    paymentSystems = null;
                }
            }

            // `Message` and `NextOperationDelay` are set even when the list is null, so a failed
            // parse can still return a message that was read before the failure.
            return new GetAvailableWithdrawSystemsCompletedEventArgs(paymentSystems, args.Error){Message = msg, NextOperationDelay = nextOperationDelay};
        }

        /// <summary>
        /// Fetches the form for one payment system and operation, then parses it with
        /// `ParseCommonFormCompleted`.
        /// </summary>
        public static async Task<CommonGetFormCompletedEventArgs> GetPaymentFormTaskAsync(
            CancellationToken token,
            string sLangIso3,
            string paymentSystemId,
            OperationTypeEnum operation,
            string sAccessToken
        ) {
            return ParseCommonFormCompleted(
                await _me._mSource.GetPaymentFormTaskAsync(token, sLangIso3, paymentSystemId, operation, sAccessToken)
            );
        }

        /// <summary>
        /// Submits a filled form; the reply decides whether paypass is required, whether a next
        /// form follows, and which validation params and error message come back.
        /// </summary>
        public static async Task<CommonMakeOperationEventArgs> SubmitFormTaskAsync(CancellationToken token, string sLangIso3, CommonForm form, string sAccessToken) {
            bool isPaypassRequired = false;
            string errorMessage = null;
            Dictionary<string, string> validationParams = new Dictionary<string, string>();
            CommonGetFormCompletedEventArgs spxCallResult = null;
            ApiCallCompletedEventArgs result = await _me._mSource.SubmitCommonForm(token, sLangIso3, form, sAccessToken);

            // `CheckResponse` may replace `result.Error`, so `result.Error` is read only after it
            // returns.
            _me.CheckResponse(result, out isPaypassRequired, out errorMessage, out validationParams, out spxCallResult);
            return new CommonMakeOperationEventArgs(isPaypassRequired, validationParams, spxCallResult, errorMessage,
                result.Error);

        }
        /// <summary>
        /// Fetches a new captcha and strips any data-URI prefix through `ParseRefreshCaptcha`.
        /// </summary>
        public static async Task<RefreshCaptchaEventArgs> RefreshCaptchaTaskAsync(
            CancellationToken token,
            string sLangIso3
        ) {
            return ParseRefreshCaptcha(
                await _me._mSource.RefreshCaptchaTaskAsync(token, sLangIso3)
            );
        }
        /// <summary>
        /// Fetches the withdraw systems and builds the ordered list, carrying the paypass flag,
        /// message and delay from the reply.
        /// </summary>
        public static async Task<GetAvailableWithdrawSystemsCompletedEventArgs> GetAvailableWithdrawSystemsTaskAsync(CancellationToken token, string sLangIso3, string sAccessToken) {
            return _me.PrepareAvailableWithdrawSystemsResult(
                await _me._mSource.GetAvailableWithdrawSystemsTask(token, sLangIso3, sAccessToken)
            );
        }

        /// <summary>
        /// Fetches the deposit systems and returns them ordered by `Order`, or null with the error
        /// when the call or the parse failed.
        /// </summary>
        public static async Task<GetAvailableDepositSystemsCompletedEventArgs> GetAvailableDepositSystemsTaskAsync(
            CancellationToken token,
            string sLangIso3,
            string sAccessToken
        ) {
            return _me.PrepareAvailableDepositSystemsResult(
                await _me._mSource.GetAvailableDepositSystemsTask(token, sLangIso3, sAccessToken)
            );
        }
    }
}
