using Core.DL;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;

namespace Core.BL.Managers
{
    public static partial class AuthorizationManager
    {
        public static event AuthTokenChangedEventHandler AuthTokenChangedEvent = delegate { };

        public static event AuthStateChangedHandler AuthorizationChanged = delegate { };

        public static event AccountInfoChangedHandler AccountInfoChanged = delegate { };

        public static event AccountDetailsChangedHandler AccountDetailsChanged = delegate { };

        public const long GUEST_ID_TYPE = -1;
        /// <summary>
        /// Sixty thousand milliseconds, which is one minute, and also the starting value of
        /// GetAuthTokenPeriod.
        /// </summary>
        public const long MINIMAL_TOKEN_RENEW_PERIOD = 60 * 1000;

        public static AuthToken authToken;
        private static int GetAuthTokenPeriod = (int)MINIMAL_TOKEN_RENEW_PERIOD;
        /// <summary>
        /// Starts as true so that the first read while unauthorized raises no sign-out event.
        /// </summary>
        private static bool TokenRenewRequestSent = true;
        public static AccountInfo accountInfo;
        public static AccountDetails accountDetails;
        public static AuthorizationModeEnum AuthorizationMode = AuthorizationModeEnum.NONE;

        public static string AuthorizationToken
        {
            get
            {
                // An expired token or an empty value both yield an empty string, so callers never
                // send a stale token.
                return authToken.Expiration > DateTime.Now && !string.IsNullOrEmpty(authToken.Value) ? authToken.Value : "";
            }
        }

        public static bool IsAuthorized
        {
            get
            {
                // Reading IsAuthorized has side effects: TokenRenewRequestSent latches so that
                // AuthorizationChanged(false) is raised only once per transition from authorized
                // to unauthorized. It is re-armed the next time the token reads as authorized.
                var result = authToken.IsAuthorized;
                if (result == true && TokenRenewRequestSent == true)
                {
                    TokenRenewRequestSent = false;
                }
                else if (result == false && TokenRenewRequestSent == false)
                {
                    TokenRenewRequestSent = true;
                    AuthorizationChanged(false);
                }
                return result;
            }
        }

        public static bool IsTotoAvailable
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Флаг гостевого аккаунта
        /// </summary>
        public static bool IsGuestAccount
        {
            get
            {
                // Account types 1 to 6 count as full accounts. Any other type while authorized,
                // including GUEST_ID_TYPE (-1), makes this flag true.
                var guestTypes = new long[] { 1, 2, 3, 4, 5, 6 };

                // Goes through IsAuthorized, so checking this flag can also raise the sign-out
                // event.
                return IsAuthorized && !guestTypes.Contains(accountInfo.IdType);
            }
        }

        /// <summary>
        /// Стартовые данные менеджера аутентификации.
        /// </summary>
        static AuthorizationManager()
        {
            // The token starts already expired with an empty value, so the app starts unauthorized
            // until a real token is set.
            authToken = new AuthToken("", DateTime.Now);
            accountInfo = new AccountInfo();
            accountDetails = new AccountDetails();
            // Subscribed here so the manager's own handler runs on every authorization change,
            // including those raised by Logout and IsAuthorized.
            AuthorizationChanged += OnAuthorizationChanged;
        }
        /// <summary>
        /// Сброс данных об аутентификации пользователя.
        /// </summary>
        public static void Logout()
        {
            authToken.Clear();
            accountInfo = new AccountInfo();
            // Set to true so the IsAuthorized getter does not raise a second
            // AuthorizationChanged(false) after the one raised below.
            TokenRenewRequestSent = true;
            accountDetails = new AccountDetails();
            AuthorizationChanged(false);
        }

        /// <summary>
        /// Обработка сообщений от сервера о необходимости переавторизации.
        /// </summary>
        public static void CheckAuthorizationError(CallError error)
        {
            switch (error.ErrorType)
            {
                case CallError.ErrorTypes.API:
                    // Only API errors are checked, and only codes 4, 1 and 700 sign the user
                    // out. Other codes and error types leave the session untouched.
                    if (error.Code == 4 || error.Code == 1 || error.Code == 700)
                        Logout();
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Асинхронная задача восстановления резервной информации.
        /// </summary>
        /// <param name="token">Токен для работы с многопоточностью</param>
        /// <returns>Результат работы методы</returns>
        public static async Task<ResetPaypassCompletedEventArgs> ResetPaypassTaskAsync(CancellationToken token)
        {
            return await ResetPaypassTask(token);
        }

        /// <summary>
        /// Асинхронная задача получения резервной информации.
        /// </summary>
        /// <param name="token">Токен для работы с многопоточностью</param>
        /// <returns>Результат работы методы</returns>
        public static async Task<GetPaypassCompletedEventArgs> GetPaypassTaskAsync(CancellationToken token)
        {
            return await GetPaypassTask(token);
        }

        /// <summary>
        /// Асинхронная задача проверки статуса резервной информации.
        /// </summary>
        /// <param name="token">Токен для работы с многопоточностью</param>
        /// <param name="authToken">Токен аутентификации</param>
        /// <param name="langIso3">3-х буквенное обозначение языка</param>
        /// <returns>Результат работы методы</returns>
        public static async Task<CheckPaypassStatusCompletedEventArgs> CheckPaypassStatusTaskAsync(
            CancellationToken token, string authToken, string langIso3)
        {
            return await Core.DAL.AuthorizationManager.CheckPaypassStatusTaskAsync(token, authToken, langIso3);
        }
    }
}
