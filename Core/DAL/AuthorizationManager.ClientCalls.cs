/*
 * Wraps five authorization API calls as awaitable methods. Each one forwards the cancellation
 * token and its arguments to a matching task method on _me.client, awaits the
 * ApiCallCompletedEventArgs, and passes it to the matching RepCall method on _me, whose return
 * value is the typed result. These methods keep no state of their own.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Core.BL.Users;
using Core.BL.Managers;
using Core.BL;
using Core.BL.CommonForm;
using Core.BL.Sports;
using Core.BL.Localization;
using Core.DL;
using Core.Helpers;

namespace Core.DAL
{
    public partial class AuthorizationManager
    {
        public async Task<Core.BL.Managers.AuthorizationManager.GetTokenCompletedEventArgs> GetTokenAsync(System.Threading.CancellationToken cancellationToken, string Login, string Password, string captchaId, int platformCode)
        {
            // ConfigureAwait(true) resumes on the captured synchronization context, so
            // GetTokenRepCall runs there. The plain awaits in the later methods behave the same
            // way.
            ApiCallCompletedEventArgs VI = await _me.client.GetTokenTask(cancellationToken, Login, Password, captchaId, platformCode).ConfigureAwait(true);
            return _me.GetTokenRepCall(VI);
        }

        public async Task<Core.BL.Managers.AuthorizationManager.RenewTokenCompletedEventArgs> RenewTokenAsync(System.Threading.CancellationToken cancellationToken, string token)
        {
            // The token is passed through unchanged, and RenewTokenRepCall shapes the result.
            ApiCallCompletedEventArgs VI = await _me.client.RenewTokenTask(cancellationToken, token).ConfigureAwait(true);
            return _me.RenewTokenRepCall(VI);
        }

        public async Task<Core.BL.Managers.AuthorizationManager.RenewTokenWithInfoCompletedEventArgs> RenewTokenWithInfoAsync(System.Threading.CancellationToken cancellationToken, string token, string input)
        {
            // input travels with the token, and RenewTokenWithInfoRepCall builds the result type
            // from the raw response.
            ApiCallCompletedEventArgs VI = await _me.client.RenewTokenWithInfoTaskAsync(cancellationToken, token, input);
            return _me.RenewTokenWithInfoRepCall(VI);
        }

        public async Task<Core.BL.Managers.AuthorizationManager.GetAccountInfoCompletedEventArgs> GetAccountInfoAsync(System.Threading.CancellationToken cancellationToken, string login, string password, bool showError)
        {
            // showError is only forwarded to the client call; nothing here reads it.
            ApiCallCompletedEventArgs VI = await _me.client.GetAccountInfoTask(cancellationToken, login, password, showError);
            return _me.GetAccountInfoRepCall(VI);
        }

        public async Task<Core.BL.Managers.AuthorizationManager.GetAccountDetailsCompletedEventArgs> GetAccountDetailsAsync(System.Threading.CancellationToken cancellationToken, string login, string password)
        {
            // Unlike GetAccountInfoAsync, this request takes no showError flag.
            ApiCallCompletedEventArgs VI = await _me.client.GetAccountDetailsTask(cancellationToken, login, password);
            return _me.GetAccountDetailsRepCall(VI);
        }
    }
}
