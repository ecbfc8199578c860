/*
 * Wraps the data layer's Paypass and token-renewal calls with a local authorization check.
 * Successful results are copied into the shared accountInfo cache, and Paypass errors go to
 * CheckAuthorizationError. If the caller is not authorized, a method returns a locally built
 * result carrying an AuthorizationRequired BL error and makes no service call. Token renewal
 * replaces authToken and accountInfo together, so later Paypass calls update the new accountInfo
 * object.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Core.DL;


#pragma warning disable 1591

namespace Core.BL.Managers
{
    /// <summary>Менеджер авторизации.</summary>
    public static partial class AuthorizationManager
    {
        #region ResetPaypass
        /// <summary>
        /// On success, only the cached Paypass message is updated, and the cached status is left as
        /// it was.
        /// </summary>
        public static async Task<ResetPaypassCompletedEventArgs> ResetPaypassTask(CancellationToken ct)
        {
            if (!IsAuthorized)
            {
                return new ResetPaypassCompletedEventArgs(PaypassStatus.NA, null, new CallError(CallError.ErrorTypes.BL, (long)BLErrorCodes.AuthorizationRequired, null, null, null, null));
            }

            // The call uses the current authorization token and language, and the cancellation
            // token goes straight to the data layer.
            var t_retVal = await Core.DAL.AuthorizationManager.ResetPaypassTaskAsync(ct, AuthorizationToken, LanguageMapper.CurrentLanguage);
            if (t_retVal.Error == null)
                accountInfo.Paypass.Message = t_retVal.Message;
            else
                CheckAuthorizationError(t_retVal.Error);

            return t_retVal;
        }
        #endregion

        #region GetPaypass
        /// <summary>
        /// On success, only the cached Paypass status is updated.
        /// </summary>
        public static async Task<GetPaypassCompletedEventArgs> GetPaypassTask(CancellationToken ct)
        {
            if (!IsAuthorized)
            {
                return new GetPaypassCompletedEventArgs(PaypassStatus.NA, null, new CallError(CallError.ErrorTypes.BL, (long)BLErrorCodes.AuthorizationRequired, null, null, null, null));
            }

            var t_retVal = await Core.DAL.AuthorizationManager.GetPaypassTaskAsync(ct, AuthorizationToken, LanguageMapper.CurrentLanguage);
            if (t_retVal.Error == null)
                accountInfo.Paypass.Status = t_retVal.Status;
            else
                CheckAuthorizationError(t_retVal.Error);

            return t_retVal;
        }
        #endregion

        #region CheckPaypassStatus
        /// <summary>
        /// On success, the status and reset date are cached together; the unauthorized result uses
        /// DateTime.MinValue for the date.
        /// </summary>
        public static async Task<CheckPaypassStatusCompletedEventArgs> CheckPaypassStatusTask(CancellationToken ct)
        {
            if (!IsAuthorized)
            {
                return new CheckPaypassStatusCompletedEventArgs(PaypassStatus.NA, DateTime.MinValue, new CallError(CallError.ErrorTypes.BL, (long)BLErrorCodes.AuthorizationRequired, null, null, null, null));
            }

            var t_retVal = await Core.DAL.AuthorizationManager.CheckPaypassStatusTaskAsync(ct, AuthorizationToken, LanguageMapper.CurrentLanguage);
            if (t_retVal.Error == null)
            {
                accountInfo.Paypass.Status = t_retVal.Status;
                accountInfo.Paypass.ResetDate = t_retVal.ResetDate;
            }
            else
                CheckAuthorizationError(t_retVal.Error);

            return t_retVal;
        }
        #endregion




        #region RenewTokenWithInfo
        public static async Task<RenewTokenWithInfoCompletedEventArgs> RenewTokenWithInfoTask(CancellationToken ct, string v_userId)
        {
            // Unlike the Paypass methods, this checks the raw token rather than IsAuthorized, so
            // an empty value gives AuthorizationRequired and an expired one gives
            // AuthorizationExpired. For example, an expiration of 10:00 checked at 10:01 local
            // time returns the expired error without calling the service.
            if (string.IsNullOrEmpty(authToken.Value))
            {
                return new RenewTokenWithInfoCompletedEventArgs(null, null, new CallError(CallError.ErrorTypes.BL, (long)BLErrorCodes.AuthorizationRequired, null, null, null, null));
            }
            else if (authToken.Expiration < DateTime.Now)
            {
                return new RenewTokenWithInfoCompletedEventArgs(null, null, new CallError(CallError.ErrorTypes.BL, (long)BLErrorCodes.AuthorizationExpired, null, null, null, null));
            }

            RenewTokenWithInfoCompletedEventArgs t_retVal = await Core.DAL.AuthorizationManager.RenewTokenWithInfoTaskAsync(ct, authToken.Value, v_userId);
            // On error, nothing is cached and CheckAuthorizationError is not called, unlike the
            // Paypass methods.
            if (t_retVal.Error == null)
            {
                // Captured before authToken is overwritten, so AuthorizationChanged fires only on
                // the transition from unauthorized to authorized, not on every renewal.
                bool t_isAuthorized = authToken.IsAuthorized;

                authToken = t_retVal.Token;
                accountInfo = t_retVal.Info;

                if (!t_isAuthorized)
                    AuthorizationChanged.Invoke(true);

                // This fires on every successful renewal, after AuthorizationChanged when that
                // fires.
                AccountInfoChanged.Invoke(accountInfo);
            }
            return t_retVal;
        }
        #endregion
    }
}
