/*
 * Forwards account-detail and account-document submissions to `_me.api` and turns each raw
 * response into the matching completed-event-args type through `_me`'s parse methods. Each method
 * awaits the API call first, then parses, so parsing only runs on a returned response. The
 * cancellation token and the session arguments are passed through unchanged.
 */
using Core.BL;
using Core.BL.Managers;
using Core.DL;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Core.DAL
{
    public partial class AuthorizationManager
    {
        /// <summary>
        /// Submits an `AccountDetails` object as-is and parses the reply with the same parser the
        /// typed overload below uses, so both overloads yield the same result type.
        /// </summary>
        public async Task<Core.BL.Managers.AuthorizationManager.SendAccountDetailsCompletedEventArgs> SendAccountDetailsTask(CancellationToken cancelationToken,
            string sid,
            AccountDetails details,
            string keepLoggedIn,
            string sessionId)
        {
            var response = await _me.api.SendAccountDetailsTask(cancelationToken,
                sid,
                details,
                keepLoggedIn,
                sessionId);
            return _me.ParseSendAccountDetailsCompleted(response);
        }

        /// <summary>
        /// The overload takes an explicit `detailsType` string next to the `AccountDetails` value,
        /// and places `keepLoggedIn` before the details rather than after.
        /// </summary>
        public async Task<Core.BL.Managers.AuthorizationManager.SendAccountDetailsCompletedEventArgs> SendAccountDetailsTask(CancellationToken cancelationToken,
            string sid,
            string detailsType,
            string keepLoggedIn,
            AccountDetails payPalDetails,
            string sessionId)
        {
            var response = await _me.api.SendAccountDetailsTask(cancelationToken,
                sid,
                detailsType,
                keepLoggedIn,
                payPalDetails,
                sessionId);
            return _me.ParseSendAccountDetailsCompleted(response);
        }

        /// <summary>
        /// The `files` list is handed to the API together with the document details; the reply goes
        /// through a separate docs parser rather than the account-details one.
        /// </summary>
        public async Task<Core.BL.Managers.AuthorizationManager.SendAccountDocsDetailsCompletedEventArgs> SendAccountDocsDetailsTask(CancellationToken cancelationToken,
            string sid,
            AccountDocsDetails details,
            List<string> files,
            string keepLoggedIn,
            string sessionId)
        {
            var response = await _me.api.SendAccountDocsDetailsTask(cancelationToken,
                sid,
                details,
                files,
                keepLoggedIn,
                sessionId);
            return _me.ParseSendAccountDocsDetailsCompleted(response);
        }
    }
}
