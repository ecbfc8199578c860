/*
 * Builds the request URLs and form bodies for the remote API's authorization, account and content
 * endpoints, then hands each one to the GET or POST helper inherited from BaseSource and returns
 * that helper's task as it is. Each method starts from ServerUrl plus an endpoint template. Most
 * then append APP_PART and APP_ID, fill the whole string with string.Format, and append a language
 * parameter last. Nothing is awaited here, so cancellation and errors reach the caller through the
 * returned task. The class keeps no state of its own, and two methods read the account info held
 * statically by AuthorizationManager.
 */
namespace Core.DL
{
	using Core.BL;
	using Core.BL.Managers;
	using System;
	using System.Collections.Generic;
	using System.Threading;
	using System.Threading.Tasks;

	public class AuthorizationSource : BaseSource
	{
        public Task<ApiCallCompletedEventArgs> ResetPaypassTask(CancellationToken token,string sToken, string LangIso3)
        {
            // APP_PART and APP_ID are concatenated before string.Format runs, so the token fills
            // placeholder 0 of the fully assembled string; the token is URL-escaped so characters
            // such as '+' or '/' stay intact in the query.
            string url = ServerUrl + API_METHOD_RESET_PAYPASS + APP_PART + APP_ID;

            url = string.Format(url, Uri.EscapeDataString(sToken));

            // The language comes from the caller here, while GetTokenTask and the form methods
            // read LanguageMapper.CurrentLanguage instead.
            url += GetLangUrlParam(LangIso3);

            return GetApiRequestTask(url, token);
        }

        public Task<ApiCallCompletedEventArgs> GetPaypassTask(CancellationToken token, string sToken, string LangIso3)
        {
            // Same URL shape as ResetPaypassTask; only the endpoint template differs.
            string url = ServerUrl + API_METHOD_GET_PAYPASS + APP_PART + APP_ID;

            url = string.Format(url, Uri.EscapeDataString(sToken));

            url += GetLangUrlParam(LangIso3);

            return GetApiRequestTask(url, token);
        }

        public Task<ApiCallCompletedEventArgs> CheckPaypassStatusTask(CancellationToken token, string sToken, string LangIso3)
        {
            // Same URL shape as ResetPaypassTask; only the endpoint template differs.
            string url = ServerUrl + API_METHOD_CHECK_PAYPASS_STATUS + APP_PART + APP_ID;

            url = string.Format(url, Uri.EscapeDataString(sToken));

            url += GetLangUrlParam(LangIso3);

            return GetApiRequestTask(url, token);
        }

        public Task<ApiCallCompletedEventArgs> GetTokenTask(CancellationToken token, string sLogin, string sPassword, string sDeviceId, int lastShowAuthFrameCode = 0)
        {
            List<KeyValuePair<string, string>> postParams;
            var url = ServerUrl + API_METHOD_GET_TOKEN;
            postParams = new List<KeyValuePair<string, string>>();
            url +=APP_PART + APP_ID;
            // Placeholder 0 gets the escaped login and placeholder 1 the escaped device id, so the
            // template must carry both; the login is also sent in the POST body, while the
            // password is sent only in the body and never in the URL.
            url = string.Format(url, Uri.EscapeDataString(sLogin), Uri.EscapeDataString(sDeviceId));
            postParams.Add(new KeyValuePair<string, string>(Constants.CONTROLLER_API_METHOD_PARAM_LOGIN, sLogin));
            postParams.Add(new KeyValuePair<string, string>(Constants.CONTROLLER_API_METHOD_PARAM_PASS, sPassword));
            // The language is read from LanguageMapper.CurrentLanguage rather than passed in.
            url += GetLangUrlParam(LanguageMapper.CurrentLanguage);
            return PostApiRequestTask(url, postParams, token);
        }
        public Task<ApiCallCompletedEventArgs> RenewTokenTask(CancellationToken token, string sToken)
        {
            // Unlike RenewTokenWithInfoTaskAsync, this adds no app part and no language parameter,
            // so only the escaped token goes into the template.
            string url = ServerUrl + API_METHOD_RENEW_TOKEN;
            url = string.Format(url, Uri.EscapeDataString(sToken));
            return GetApiRequestTask(url, token);
        }

        public Task<ApiCallCompletedEventArgs> GetRegistrationFormTask(long? uid, CancellationToken token)
        {
            var url = ServerUrl + API_METHOD_GET_REGISTRATION_FORM;
            // With no uid, nothing starts a query string here and the bare URL goes on to
            // GetLangUrlParam; a uid of 42 appends "?reg_uid=42".
            if (uid != null)
            {
                url += string.Format("?reg_uid={0}", uid);
            }

            url += GetLangUrlParam(LanguageMapper.CurrentLanguage, true);


            return GetApiRequestTask(url, token);
        }

        public Task<ApiCallCompletedEventArgs> GetChangePinFormTask(CancellationToken token, int lastShowAuthFrameCode, string cardNumber, string sToken)
        {
            // Reuses the registration form template and fills placeholder 0 with sToken exactly as
            // given.
            var url = ServerUrl + API_METHOD_GET_REGISTRATION_FORM;
            url = string.Format(url, sToken);
            // The int code is cast straight to the enum, so any value is accepted; codes other
            // than CARD and LOGIN add no query prefix at all.
            var mode = (AuthorizationManager.AuthorizationModeEnum)lastShowAuthFrameCode;
            if (mode == AuthorizationManager.AuthorizationModeEnum.CARD)
            {
                url += "?byCard=1&cardNo=";
            }
            else if (mode == AuthorizationManager.AuthorizationModeEnum.LOGIN)
            {
                url += "?byLogin=1&cardNo=";
            }
            // The card number is appended as given, for example CARD with "1234" ends in
            // "?byCard=1&cardNo=1234", and with neither mode it lands directly after the template.
            url += cardNumber;

            url += GetLangUrlParam(LanguageMapper.CurrentLanguage, true);


            return GetApiRequestTask(url, token);
        }
        public Task<ApiCallCompletedEventArgs> CheckTranslationAvailable(CancellationToken token, string sToken, long idTranslation, long idEvent, string LangIso3)
        {
            string url = ServerUrl + API_METHOD_CHECK_VIDEO_TRANSLATION_AVAILABILITY + APP_PART + APP_ID;

            // Placeholders 0, 1 and 2 receive the escaped token, the translation id and the event
            // id, in that order.
            url = string.Format(url, Uri.EscapeDataString(sToken), idTranslation, idEvent);

            url += GetLangUrlParam(LangIso3);

            return GetApiRequestTask(url, token);
        }

        public Task<ApiCallCompletedEventArgs> CheckTranslationProcess(CancellationToken token, string sToken, long idEvent, long idTranslation,long watchStatus, string key, string hash, string LangIso3)
        {
            string url = ServerUrl + API_METHOD_CHECK_VIDEO_TRANSLATION_STATE + APP_PART + APP_ID;

            // The format arguments do not follow the parameter order: placeholders 0 to 5 get the
            // escaped token, idEvent, key, hash, watchStatus and idTranslation, with key and hash
            // inserted as given. Any change to the template must keep this list in step with it.
            url = string.Format(url, Uri.EscapeDataString(sToken), idEvent,key,hash,watchStatus,idTranslation);

            url += GetLangUrlParam(LangIso3);

            return GetApiRequestTask(url, token);
        }

        public Task<ApiCallCompletedEventArgs> RenewTokenWithInfoTaskAsync(CancellationToken token, string sToken, string langIso3)
        {
            // Unlike RenewTokenTask, this version adds the app part and a language parameter to
            // the same renewal template.
            string url = ServerUrl + API_METHOD_RENEW_TOKEN + APP_PART + APP_ID;
            url = string.Format(url, Uri.EscapeDataString(sToken));
            url += GetLangUrlParam(langIso3);
            return GetApiRequestTask(url, token);
        }

        public Task<ApiCallCompletedEventArgs> GetAccountInfoTask(CancellationToken token, string sToken, string langIso3, bool forced = false)
        {
            string url = ServerUrl + API_METHOD_GET_ACCOUNT_INFO + APP_PART + APP_ID;
            url = string.Format(url, Uri.EscapeDataString(sToken));
            // The force flag is appended before the language parameter, so it ends up between the
            // formatted template and the language part.
            if(forced)
            {
                url += "&force_refresh=1";
            }
            url += GetLangUrlParam(langIso3);
            return GetApiRequestTask(url, token);
        }

        public Task<ApiCallCompletedEventArgs> GetAccountDetailsTask(CancellationToken token, string sToken, string langIso3)
        {
            string url = ServerUrl + API_METHOD_GET_ACCOUNT_DETAILS +APP_PART+ APP_ID;
            url = string.Format(url, Uri.EscapeDataString(sToken));
            url += GetLangUrlParam(langIso3);
            return GetApiRequestTask(url, token);
        }

        public Task<ApiCallCompletedEventArgs> GetAccountDocsDetailsTask(CancellationToken token, string sToken, string langIso3)
        {
            string url = ServerUrl + API_METHOD_GET_ACCOUNT_DOC_DETAILS +APP_PART+ APP_ID;
            // Placeholder 1 is the escaped upl of the account info held statically by
            // AuthorizationManager, so that info must be set before this call. A null accountInfo
            // throws NullReferenceException, and a null upl makes Uri.EscapeDataString throw
            // ArgumentNullException.
            url = string.Format(url, Uri.EscapeDataString(sToken),Uri.EscapeDataString(AuthorizationManager.accountInfo.upl));
            url += GetLangUrlParam(langIso3);
            return GetApiRequestTask(url, token);
        }

        public Task<ApiCallCompletedEventArgs> SendAccountDetailsTask(CancellationToken token, string sToken, AccountDetails accountDetails, string psw, string langIso3)
        {
            var url = ServerUrl + API_METHOD_SET_ACCOUNT_DETAILS +APP_PART+ APP_ID;
            List<KeyValuePair<string, string>> postParams;
            // Only the token is formatted into the URL; every account field goes in the POST body.
            url = string.Format(url, Uri.EscapeDataString(sToken));
            postParams = new List<KeyValuePair<string, string>>();
            postParams.Add(new KeyValuePair<string, string>(Constants.CONTROLLER_API_METHOD_PARAM_ACCOUNT_DETAIL_EMAIL, accountDetails.Email));
            postParams.Add(new KeyValuePair<string, string>(Constants.CONTROLLER_API_METHOD_PARAM_ACCOUNT_DETAIL_ID_COUNTRY, accountDetails.IdCountry.ToString()));
            postParams.Add(new KeyValuePair<string, string>(Constants.CONTROLLER_API_METHOD_PARAM_ACCOUNT_DETAIL_CITY, accountDetails.City));
            postParams.Add(new KeyValuePair<string, string>(Constants.CONTROLLER_API_METHOD_PARAM_ACCOUNT_DETAIL_ADRESS, accountDetails.Adress));
            postParams.Add(new KeyValuePair<string, string>(Constants.CONTROLLER_API_METHOD_PARAM_ACCOUNT_DETAIL_PHONE, accountDetails.Phone));
            postParams.Add(new KeyValuePair<string, string>(Constants.CONTROLLER_API_METHOD_PARAM_ACCOUNT_DETAIL_PHONE_PASS, accountDetails.PhonePass));
            postParams.Add(new KeyValuePair<string, string>(Constants.CONTROLLER_API_METHOD_PARAM_ACCOUNT_DETAIL_ID_DOC_TYPE, accountDetails.IdDocType.ToString()));
            postParams.Add(new KeyValuePair<string, string>(Constants.CONTROLLER_API_METHOD_PARAM_ACCOUNT_DETAIL_SECOND_DOC_TITLE, accountDetails.SecondDocTitle));
            // The boolean is sent as "1" or "0".
            postParams.Add(new KeyValuePair<string, string>(Constants.CONTROLLER_API_METHOD_PARAM_ACCOUNT_DETAIL_SUBSCRIBEDTONEWS, (accountDetails.SubscribedToNews ? 1 : 0).ToString()));
            // psw is posted under the old-password key, and no new-password fields are added,
            // unlike the overload that takes NewPassword.
            postParams.Add(new KeyValuePair<string, string>(Constants.CONTROLLER_API_METHOD_PARAM_OLD_PASSWORD, psw));
            return PostApiRequestTask(url, postParams, token);
        }

        public Task<ApiCallCompletedEventArgs> SendAccountDocsDetailsTask(CancellationToken token, string sToken, AccountDocsDetails accountDocsDetails, List<string> lst, string psw, string langIso3)
        {
            var url = ServerUrl + API_METHOD_SET_ACCOUNT_DOCS_DETAILS +APP_PART+ APP_ID;
            List<KeyValuePair<string, string>> postParams;
            // Same upl precondition as GetAccountDocsDetailsTask: AuthorizationManager.accountInfo
            // must be set or this line throws.
            url = string.Format(url, Uri.EscapeDataString(sToken),Uri.EscapeDataString(AuthorizationManager.accountInfo.upl));
            postParams = new List<KeyValuePair<string, string>>();
            // Each date is split into separate year, month and day fields, and the int parts print
            // without zero padding, so March is sent as "3", not "03".
            postParams.Add(new KeyValuePair<string, string>(Constants.CONTROLLER_API_METHOD_PARAM_ACCOUNT_DOCS_DETAIL_PASSPORT_DATE_YEAR, accountDocsDetails.PassportDate.Year.ToString()));
            postParams.Add(new KeyValuePair<string, string>(Constants.CONTROLLER_API_METHOD_PARAM_ACCOUNT_DOCS_DETAIL_PASSPORT_DATE_MONTH, accountDocsDetails.PassportDate.Month.ToString()));
            postParams.Add(new KeyValuePair<string, string>(Constants.CONTROLLER_API_METHOD_PARAM_ACCOUNT_DOCS_DETAIL_PASSPORT_DATE_DAY, accountDocsDetails.PassportDate.Day.ToString()));
            postParams.Add(new KeyValuePair<string, string>(Constants.CONTROLLER_API_METHOD_PARAM_ACCOUNT_DOCS_DETAIL_BIRTH_DATE_YEAR, accountDocsDetails.BirthDate.Year.ToString()));
            postParams.Add(new KeyValuePair<string, string>(Constants.CONTROLLER_API_METHOD_PARAM_ACCOUNT_DOCS_DETAIL_BIRTH_DATE_MONTH, accountDocsDetails.BirthDate.Month.ToString()));
            postParams.Add(new KeyValuePair<string, string>(Constants.CONTROLLER_API_METHOD_PARAM_ACCOUNT_DOCS_DETAIL_BIRTH_DATE_DAY, accountDocsDetails.BirthDate.Day.ToString()));
            postParams.Add(new KeyValuePair<string, string>(Constants.CONTROLLER_API_METHOD_PARAM_ACCOUNT_DOCS_DETAIL_FIRST_NAME, accountDocsDetails.FirstName));
            postParams.Add(new KeyValuePair<string, string>(Constants.CONTROLLER_API_METHOD_PARAM_ACCOUNT_DOCS_DETAIL_SECOND_NAME, accountDocsDetails.SecondName));
            postParams.Add(new KeyValuePair<string, string>(Constants.CONTROLLER_API_METHOD_PARAM_ACCOUNT_DOCS_DETAIL_LAST_NAME, accountDocsDetails.LastName));
            postParams.Add(new KeyValuePair<string, string>(Constants.CONTROLLER_API_METHOD_PARAM_ACCOUNT_DOCS_DETAIL_ID_DOC_TYPE, accountDocsDetails.IdDocType.ToString()));
            postParams.Add(new KeyValuePair<string, string>(Constants.CONTROLLER_API_METHOD_PARAM_ACCOUNT_DOCS_DETAIL_PASSPORT_SERIES, accountDocsDetails.PassportSeries));
            postParams.Add(new KeyValuePair<string, string>(Constants.CONTROLLER_API_METHOD_PARAM_ACCOUNT_DOCS_DETAIL_PASSPORT_NUMBER, accountDocsDetails.PassportNumber));
            postParams.Add(new KeyValuePair<string, string>(Constants.CONTROLLER_API_METHOD_PARAM_ACCOUNT_DETAIL_PASSPORT_ISSUED, accountDocsDetails.PassportIssued));
            postParams.Add(new KeyValuePair<string, string>(Constants.CONTROLLER_API_METHOD_PARAM_ACCOUNT_DOCS_DETAIL_UID, accountDocsDetails.uid.ToString()));
            postParams.Add(new KeyValuePair<string, string>(Constants.CONTROLLER_API_METHOD_PARAM_OLD_PASSWORD, psw));
            // lst is passed through as PostApiRequestTask's fourth argument, next to the form
            // fields.
            return PostApiRequestTask(url, postParams, token, lst);
        }

        public Task<ApiCallCompletedEventArgs> SendAccountDetailsTask(CancellationToken token, string sToken, string CurrentPassword, string NewPassword, AccountDetails accountDetails, string langIso3)
        {
            var url = ServerUrl + API_METHOD_SET_ACCOUNT_DETAILS + APP_PART + APP_ID;

            List<KeyValuePair<string, string>> postParams;
            // This overload builds the same URL and detail fields as the one taking psw, then adds
            // the password-change fields at the end.
            url = string.Format(url, Uri.EscapeDataString(sToken));
            postParams = new List<KeyValuePair<string, string>>();
            postParams.Add(new KeyValuePair<string, string>(Constants.CONTROLLER_API_METHOD_PARAM_ACCOUNT_DETAIL_EMAIL, accountDetails.Email));
            postParams.Add(new KeyValuePair<string, string>(Constants.CONTROLLER_API_METHOD_PARAM_ACCOUNT_DETAIL_ID_COUNTRY, accountDetails.IdCountry.ToString()));
            postParams.Add(new KeyValuePair<string, string>(Constants.CONTROLLER_API_METHOD_PARAM_ACCOUNT_DETAIL_CITY, accountDetails.City));
            postParams.Add(new KeyValuePair<string, string>(Constants.CONTROLLER_API_METHOD_PARAM_ACCOUNT_DETAIL_ADRESS, accountDetails.Adress));
            postParams.Add(new KeyValuePair<string, string>(Constants.CONTROLLER_API_METHOD_PARAM_ACCOUNT_DETAIL_PHONE, accountDetails.Phone));
            postParams.Add(new KeyValuePair<string, string>(Constants.CONTROLLER_API_METHOD_PARAM_ACCOUNT_DETAIL_PHONE_PASS, accountDetails.PhonePass));
            postParams.Add(new KeyValuePair<string, string>(Constants.CONTROLLER_API_METHOD_PARAM_ACCOUNT_DETAIL_ID_DOC_TYPE, accountDetails.IdDocType.ToString()));
            postParams.Add(new KeyValuePair<string, string>(Constants.CONTROLLER_API_METHOD_PARAM_ACCOUNT_DETAIL_SECOND_DOC_TITLE, accountDetails.SecondDocTitle));
            postParams.Add(new KeyValuePair<string, string>(Constants.CONTROLLER_API_METHOD_PARAM_ACCOUNT_DETAIL_SUBSCRIBEDTONEWS, (accountDetails.SubscribedToNews ? 1 : 0).ToString()));
            postParams.Add(new KeyValuePair<string, string>(Constants.CONTROLLER_API_METHOD_PARAM_OLD_PASSWORD, CurrentPassword));
            // NewPassword is posted under both the new and the confirm keys, so the two values
            // always match.
            postParams.Add(new KeyValuePair<string, string>(Constants.CONTROLLER_API_METHOD_PARAM_NEW_PASSWORD, NewPassword));
            postParams.Add(new KeyValuePair<string, string>(Constants.CONTROLLER_API_METHOD_PARAM_CONFIRM_PASSWORD, NewPassword));
            return PostApiRequestTask(url, postParams, token);
        }

        public Task<ApiCallCompletedEventArgs> GetAdditionalMenuContentTask(CancellationToken token, string langIso3)
        {
            // No token, app part or string.Format step here; the language parameter is the only
            // addition to the template.
            string url = ServerUrl + API_METHOD_GET_ADDITIONAL_MENU_CONTENT;
            url += GetLangUrlParam(langIso3, true);

            return GetApiRequestTask(url, token);
        }

        public Task<ApiCallCompletedEventArgs> GetAdditionaMenuPageTask(CancellationToken token,string param, string langIso3)
        {
            // param is appended after "?page=" exactly as given, before the language parameter.
            string url = ServerUrl + API_METHOD_GET_ADDITIONAL_MENU_PAGE + "?page=" +param;
            url += GetLangUrlParam(langIso3, true);

            return GetApiRequestTask(url, token);
        }


    }
}
