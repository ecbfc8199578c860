/*
 * Asks the API for update information about one application kind, sending the AppType enum's
 * integer value as app_id.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Core.BL;
using System.Net.Http;

namespace Core.DL
{
    public class UpdateSource : BaseSource
    {
        /// <summary>
        /// These numbers are what the server receives; AndroidCUPIS sends 16, not the value after
        /// 10.
        /// </summary>
        public enum AppType
        {
            Android = 1,
            Iphone = 2,
            DesktopWin = 3,
            TerminalClient = 4,
            TerminalServer = 5,
            AndroidLite = 6,
            AndroidCash = 7,
            AppleCash = 8,
            DesktopBelarus = 9,
            AndroidBelarus = 10,
            AndroidCUPIS = 16,
        }

        public Task<ApiCallCompletedEventArgs> GetUpdateInfo(CancellationToken token, AppType appType, String langIso3)
        {
            string url = API_HOST + API_METHOD_GET_UPDATE_INFO + "?app_id={0}";
            url = String.Format(url, (int)appType);

            url += GetLangUrlParam(langIso3);

            // When the TEST flag is set, the base TestString is appended after the language
            // parameter.
            if (TEST)
            {
                url += TestString;
            }

            return GetApiRequestTask(url, token);
        }
    }
}
