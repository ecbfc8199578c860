/*
 * Each method wraps the data-layer AuthorizationManager method of the same name behind an
 * authorization gate. When IsAuthorized holds, it awaits that call and passes the shared static
 * AuthorizationToken ahead of the caller's arguments. Any Error on the returned result goes to
 * CheckAuthorizationError before the result is returned. When not authorized, no data-layer call
 * is made, and a failure result carrying a CallError of type BL with code 0 is built locally
 * instead. Callers therefore get a result object on both paths and must inspect its Error.
 */
using Core.DL;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using static Core.BL.Managers.AuthorizationManager.CheckTranslationAvailableCompletedEventArgs;
using static Core.BL.Managers.AuthorizationManager.SendAccountDetailsCompletedEventArgs;

namespace Core.BL.Managers
{
    public static partial class AuthorizationManager
    {
        /// <summary>
        /// Asks whether translation is available for a screen and area list; the unauthorized path
        /// returns null payload fields with ResponseType.UNKNOWN.
        /// </summary>
        public static async Task<CheckTranslationAvailableCompletedEventArgs> CheckTranslationAvailableAsync(CancellationToken cancellationToken, long clientSideId, long screenId, string areaList)
        {
            CheckTranslationAvailableCompletedEventArgs ev = null;
            // The token forwarded below is whatever AuthorizationToken holds right after this
            // check passes.
            if (IsAuthorized)
            {
                ev = await Core.DAL.AuthorizationManager.CheckTranslationAvailableTaskAsync(cancellationToken, AuthorizationToken, clientSideId, screenId, areaList);
                // Only errors coming back from the data layer reach CheckAuthorizationError; the
                // locally built BL error in the else branch never does.
                if (ev.Error != null)
                    CheckAuthorizationError(ev.Error);
            }
            else
                ev = new CheckTranslationAvailableCompletedEventArgs(null, null, null, ResponseType.UNKNOWN, new CallError(CallError.ErrorTypes.BL, 0));
            return ev;

        }

        /// <summary>
        /// Forwards a screen's watch status, both checksums and the log unchanged; the unauthorized
        /// path returns ResponseStatus.UNKNOWN.
        /// </summary>
        public static async Task<CheckTranslationProcessCompletedEventArgs> CheckTranslationProcessAsync(CancellationToken cancellationToken, long screenId, long contentId, CheckTranslationProcessCompletedEventArgs.TranslationWatchStatus screenStatus, string oldChecksum, string newChecksum, string translationLog)
        {
            CheckTranslationProcessCompletedEventArgs ev = null;
            if (IsAuthorized)
            {
                ev = await Core.DAL.AuthorizationManager.CheckTranslationProcessTaskAsync(cancellationToken, AuthorizationToken, screenId, contentId, screenStatus, oldChecksum, newChecksum, translationLog);
                if (ev.Error != null)
                    CheckAuthorizationError(ev.Error);
            }
            else
                ev = new CheckTranslationProcessCompletedEventArgs(CheckTranslationProcessCompletedEventArgs.ResponseStatus.UNKNOWN, new CallError(CallError.ErrorTypes.BL, 0));
            return ev;

        }

        /// <summary>
        /// The unauthorized path returns StatusEnum.Fail with a null second field.
        /// </summary>
        public static async Task<SendAccountDetailsCompletedEventArgs> SendAccountDetailsTaskAsync(CancellationToken cancellationToken, AccountDetails accountDetial, string currency, string IpAddress)
        {
            SendAccountDetailsCompletedEventArgs ev = null;
            if (IsAuthorized)
            {
                ev = await Core.DAL.AuthorizationManager.SendAccountDetailsTaskAsync(cancellationToken, AuthorizationToken, accountDetial, currency, IpAddress);
                if (ev.Error != null)
                    CheckAuthorizationError(ev.Error);
            }
            else
                ev = new SendAccountDetailsCompletedEventArgs(StatusEnum.Fail, null, new CallError(CallError.ErrorTypes.BL, 0));
            return ev;
        }



        /// <summary>
        /// Uses the same gate and the same failure result as SendAccountDetailsTaskAsync. It also
        /// forwards an extId, with currency first, to the data-layer method of this exact name.
        /// </summary>
        public static async Task<SendAccountDetailsCompletedEventArgs> SendAccountDetailseTaskAsync(CancellationToken cancellationToken, string curr, string extId, AccountDetails accountDetail,string ipAddress)
        {
            SendAccountDetailsCompletedEventArgs ev = null;
            if (IsAuthorized)
            {
                ev = await Core.DAL.AuthorizationManager.SendAccountDetailseTaskAsync(cancellationToken, AuthorizationToken,curr,extId, accountDetail,ipAddress);
                if (ev.Error != null)
                    CheckAuthorizationError(ev.Error);
            }
            else
                ev = new SendAccountDetailsCompletedEventArgs(StatusEnum.Fail, null, new CallError(CallError.ErrorTypes.BL, 0));
            return ev;

        }


        /// <summary>
        /// The file content list, FileName and Content reach the data layer unchanged; the
        /// unauthorized path returns the nested StatusEnum.Fail with a null second field.
        /// </summary>
        public static async Task<SendAccountDocsDetailsCompletedEventArgs> SendAccountDocsDetailsTaskAsync(CancellationToken cancellationToken, AccountDocsDetails accountDocsDetails, List<string> filestream, string FileName, string Content)
        {
            SendAccountDocsDetailsCompletedEventArgs ev = null;
            if (IsAuthorized)
            {
                ev = await Core.DAL.AuthorizationManager.SendAccountDocsDetailsTaskAsync(cancellationToken, AuthorizationToken, accountDocsDetails, filestream, FileName, Content);
                if (ev.Error != null)
                    CheckAuthorizationError(ev.Error);
            }
            else
                ev = new SendAccountDocsDetailsCompletedEventArgs(SendAccountDocsDetailsCompletedEventArgs.StatusEnum.Fail, null, new CallError(CallError.ErrorTypes.BL, 0));
            return ev;
        }
    }
}
