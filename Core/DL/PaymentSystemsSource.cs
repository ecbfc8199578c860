/*
 * Builds request URLs for payment-system endpoints and hands them to the inherited
 * GetApiRequestTask or PostApiRequestTask helpers. Listing systems and fetching a payment form are
 * GET requests, and the operation type picks the endpoint. Form submission and SMS code requests
 * POST the form's values. Wherever an access token or system id enters the query it is
 * percent-escaped, and the base class appends the language parameter. Each method returns the base
 * helper's task without awaiting it.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Linq;
using Core.BL;
using Core.BL.Managers;

namespace Core.DL
{
    public class PaymentSystemsSource : BaseSource
    {
        /// <summary>
        /// Deposit and withdraw entry points differ only in the operation they pass to the shared
        /// builder below.
        /// </summary>
        public Task<ApiCallCompletedEventArgs> GetAvailableDepositSystemsTask(CancellationToken token, String langIso3,
                  String accessToken)
        {
            return GetAvailablePaymentSystemsTask(token, langIso3, PaymentSystemsManager.OperationTypeEnum.Deposit, accessToken);
        }

        public Task<ApiCallCompletedEventArgs> GetAvailableWithdrawSystemsTask(CancellationToken token, String langIso3,
                  String accessToken)
        {
            return GetAvailablePaymentSystemsTask(token, langIso3, PaymentSystemsManager.OperationTypeEnum.Withdraw, accessToken);
        }

        protected Task<ApiCallCompletedEventArgs> GetAvailablePaymentSystemsTask(CancellationToken token, String langIso3,
                  PaymentSystemsManager.OperationTypeEnum operation, String accessToken)
        {
            // Any operation other than Deposit selects the withdraw endpoint.
            string url = API_HOST + (operation == PaymentSystemsManager.OperationTypeEnum.Deposit ? API_METHOD_GET_AVAILABLE_DEPOSIT_SYSTEMS : API_METHOD_GET_AVAILABLE_WITHDRAW_SYSTEMS);

            // EscapeDataString keeps characters such as '+' or '/' in the token from altering the
            // query, e.g. "a+b" becomes "a%2Bb".
            url += String.Format("?access_token={0}", Uri.EscapeDataString(accessToken));

            url += GetLangUrlParam(langIso3);
            return GetApiRequestTask(url, token);
        }


        public Task<ApiCallCompletedEventArgs> GetPaymentFormTaskAsync(CancellationToken token, String langIso3,
                    String paymentSystemId, PaymentSystemsManager.OperationTypeEnum operation, String accessToken)
        {
            string url = API_HOST + (operation == PaymentSystemsManager.OperationTypeEnum.Deposit ? API_METHOD_GET_DEPOSIT_PAYMENT_FORM : API_METHOD_GET_WITHDRAW_PAYMENT_FORM) + "?access_token={0}&paySysId={1}";
            // The token and the payment system id are both escaped before they fill the {0} and
            // {1} placeholders.
            url = String.Format(url, Uri.EscapeDataString(accessToken), Uri.EscapeDataString(paymentSystemId));
            url += GetLangUrlParam(langIso3);
            return GetApiRequestTask(url, token);
        }


        /// <summary>
        /// Requests a new captcha with only the language parameter; no access token is sent.
        /// </summary>
        public Task<ApiCallCompletedEventArgs> RefreshCaptchaTaskAsync(CancellationToken token, String langIso3)
        {
            String url = API_HOST + API_METHOD_REFRESH_CAPTURE;
            url += GetLangUrlParam(langIso3);
            return GetApiRequestTask(url, token);
        }

        public Task<ApiCallCompletedEventArgs> SubmitCommonForm(
              CancellationToken token, String langIso3, CommonForm form, String accessToken)
        {
            // The form supplies its own endpoint path, so this one method serves any form the
            // server describes.
            var url = API_HOST + form.SubmitUrl;

            // Both branches add the language parameter the same way; a non-empty token is then
            // joined after it with '&'.
            if (string.IsNullOrEmpty(accessToken))
            {
                url += GetLangUrlParam(langIso3);
            }
            else
            {
                url += GetLangUrlParam(langIso3);
                url = string.Format("{0}&access_token={1}", url, Uri.EscapeDataString(accessToken));
            }

            // When the form has a prefix, each key is qualified with it: prefix "Pay" and key
            // "amount" post as "Pay.amount". A null or empty prefix leaves keys unchanged.
            var values = form.Values.ToList().Select(
                                 entry => new KeyValuePair<string, string>((String.IsNullOrEmpty(form.Prefix) ? entry.Key : String.Format("{0}.{1}", form.Prefix, entry.Key)), entry.Value)).ToList();

            return PostApiRequestTask(url, values, token);
        }

        public Task<ApiCallCompletedEventArgs> GetSmsCode(
             CancellationToken token, String langIso3, CommonForm form, String accessToken)
        {
            // Unlike SubmitCommonForm, the URL comes from the demo host and a fixed SMS request
            // method rather than form.SubmitUrl. Only the form's values and prefix are used.
            var url = API_DEMO_HOST + API_METHOD_STANDART_CHRG_SMS_REQUEST;

            if (string.IsNullOrEmpty(accessToken))
            {
                url += GetLangUrlParam(langIso3);
            }
            else
            {
                // With a token present, the language parameter is built with the extra true flag
                // before the token is joined with '&'.
                url += GetLangUrlParam(langIso3, true);
                url = string.Format("{0}&access_token={1}", url, Uri.EscapeDataString(accessToken));
            }

            var values = form.Values.ToList().Select(
                                 entry => new KeyValuePair<string, string>((String.IsNullOrEmpty(form.Prefix) ? entry.Key : String.Format("{0}.{1}", form.Prefix, entry.Key)), entry.Value)).ToList();

            return PostApiRequestTask(url, values, token);
        }
    }
}
