/*
 * Wraps the data-layer authorization calls so that successful replies update the manager's shared
 * static state (authToken, accountInfo, accountDetails) and raise the matching change
 * notifications. Each method awaits its Core.DAL counterpart and then checks result.Error.
 * Failures go to Logout or CheckAuthorizationError instead. The caller always gets the data-layer
 * result object back unchanged. The account info and details requests stop early with a BL-type
 * CallError when the manager is not authorized, and then never reach the data layer.
 */
namespace Core.BL.Managers
{
    using Core.DL;
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    public static partial class AuthorizationManager
    {
        /// <summary>
        /// A single call renews the token and fetches account info. Both are stored from the same
        /// reply.
        /// </summary>
        public static async Task<AuthorizationManager.RenewTokenWithInfoCompletedEventArgs> RenewTokenWithInfoTaskAsync(CancellationToken cancellationToken, string token, string language)
        {
            AuthorizationManager.RenewTokenWithInfoCompletedEventArgs result = await Core.DAL.AuthorizationManager.RenewTokenWithInfoTaskAsync(cancellationToken, token, language);
            if (result.Error == null)
            {
                // The sign-in state is read before authToken is replaced, so AuthorizationChanged(true) fires only
                // when a renewal moves the manager from signed-out to signed-in. An ordinary
                // refresh while already signed in leaves it silent.
                bool wasAuthorized = AuthorizationManager.authToken.IsAuthorized;
                // Token and info are both stored before any notification runs, so handlers of
                // either event already see the new values.
                AuthorizationManager.authToken = result.Token;
                AuthorizationManager.accountInfo = result.Info;
                if (!wasAuthorized)
                {
                    AuthorizationManager.AuthorizationChanged(true);
                }
                // AccountInfoChanged runs after every successful renewal, even when already signed in, because
                // the renewal always replaces accountInfo.
                AuthorizationManager.AccountInfoChanged(AuthorizationManager.accountInfo);
            }
            return result;
        }

        /// <summary>
        /// On success the reply is the token itself. On failure the outcome depends on the
        /// TokenRenewRequestSent flag.
        /// </summary>
        public static async Task<AuthorizationManager.GetTokenCompletedEventArgs> GetTokenTaskAsync(CancellationToken cancellationToken, string login, string password, string language, int clientType)
        {
            AuthorizationManager.GetTokenCompletedEventArgs result = await Core.DAL.AuthorizationManager.GetTokenTaskAsync(cancellationToken, login, password, language, clientType);
            if (result.Error == null)
            {
                AuthorizationManager.authToken = result.Reply;
                // AuthorizationChanged(true) is raised on every successful token request, even if already signed
                // in.
                AuthorizationManager.AuthorizationChanged(true);
            }
            else if (!AuthorizationManager.TokenRenewRequestSent)
            {
                // A failed login logs out only when TokenRenewRequestSent is false. While that
                // flag is set, the current state is kept.
                AuthorizationManager.Logout();
            }
            return result;
        }

        public static async Task<AuthorizationManager.GetAccountInfoCompletedEventArgs> GetAccountInfoTaskAsync(CancellationToken cancellationToken, string language, bool full)
        {
            // Calling without authorization returns a null reply and a BL error with code 0, and
            // the data layer is not called.
            if (!AuthorizationManager.IsAuthorized)
            {
                return new AuthorizationManager.GetAccountInfoCompletedEventArgs(null, new CallError(CallError.ErrorTypes.BL, 0L, null, null, null, null));
            }
            // The token is read through the AuthorizationToken property rather than the authToken
            // field.
            AuthorizationManager.GetAccountInfoCompletedEventArgs result = await Core.DAL.AuthorizationManager.GetAccountInfoTaskAsync(cancellationToken, AuthorizationManager.AuthorizationToken, language, full);
            if (result.Error == null)
            {
                AuthorizationManager.accountInfo = result.Reply;
                AuthorizationManager.AccountInfoChanged(AuthorizationManager.accountInfo);
            }
            else
            {
                // On failure accountInfo keeps its old value, and the error is handed to
                // CheckAuthorizationError for authorization-related handling.
                AuthorizationManager.CheckAuthorizationError(result.Error);
            }
            return result;
        }

        public static async Task<AuthorizationManager.GetAccountDetailsCompletedEventArgs> GetAccountDetailsTaskAsync(CancellationToken cancellationToken, string language)
        {
            if (!AuthorizationManager.IsAuthorized)
            {
                // Same early rejection as the account info request: a null reply and a BL error
                // with code 0.
                return new AuthorizationManager.GetAccountDetailsCompletedEventArgs(null, new CallError(CallError.ErrorTypes.BL, 0L, null, null, null, null));
            }
            AuthorizationManager.GetAccountDetailsCompletedEventArgs result = await Core.DAL.AuthorizationManager.GetAccountDetailsTaskAsync(cancellationToken, AuthorizationManager.AuthorizationToken, language);
            if (result.Error == null)
            {
                AuthorizationManager.accountDetails = result.Reply;
                AuthorizationManager.AccountDetailsChanged(AuthorizationManager.accountDetails);
            }
            else
            {
                // A failed request leaves accountDetails as it was, and AccountDetailsChanged is not raised.
                AuthorizationManager.CheckAuthorizationError(result.Error);
            }
            return result;
        }

        public static async Task<AuthorizationManager.GetAdditionalMenuContentCompletedEventArgs> GetAdditionalMenuContentTaskAsync(CancellationToken cancellationToken, string language)
        {
            // A plain pass-through with no authorization check, no token and no change to the
            // manager's state.
            return await Core.DAL.AuthorizationManager.GetAdditionalMenuContentTaskAsync(cancellationToken, language);
        }
    }
}
