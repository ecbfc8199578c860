/*
 * Sends HTTP calls to a list of core servers through shared static BaseSource state.
 * POSTMethodAsync and GETMethodAsync both hand their arguments to Administer_call. Administer_call
 * gates the call on the static IsApiReady flag, the waiting code and RequestSemaphore, builds the
 * request body once, then tries servers picked by CyclicSourceSelector until one answers or the
 * list is used up. Server order lives in the static CurrentIPIndex, which each call passes by
 * reference, so a switch made by one call changes where later calls start. Parsed responses come
 * from ParseApiResponse, whose action codes can move to the next server or raise the re-select
 * segment event.
 */
using fastJSON;
using System;
using System.IO;
using System.Net.Http;
using System.Collections.Generic;
using System.Threading.Tasks;
using Core.BL;
using System.Threading;
using System.Linq;
using Timer = System.Timers.Timer;

namespace Core.DL
{
    public partial class BaseSource
    {
        public delegate void WebSocketEventHandler(object sender, WebSocketType args);

        public delegate void WebSocketMessageReceivedEventHandler(object sender, WebSocketMessageRawDataReceivedEventArgs args);

        /// <summary>
        /// Runs one API call end to end: waits for the API to be ready unless forced, takes a
        /// waitingCode slot, takes a RequestSemaphore slot, then tries the current server and moves
        /// to the next ones on failure. Errors come back inside the result instead of being thrown,
        /// except the exceptions raised by CheckIsAvailable and the user agent check.
        /// </summary>
        private async Task<ApiCallCompletedEventArgs> Administer_call(string url, CancellationToken ctoken, HttpMethod method, string login, string password, int waitingCode = 0, List<KeyValuePair<string, string>> containtList = null, List<string> files = null, bool forced = false)
        {
            var source = this;
            ApiCallCompletedEventArgs result;
            // forced skips the readiness wait entirely, so a forced call can go out while
            // IsApiReady is false; the two log lines show which calls were held and when they were
            // let through.
            if (!BaseSource.IsApiReady && !forced)
            {
                Console.WriteLine("[CORE REQUEST]: " + url);
                while (!BaseSource.IsApiReady)
                {
                    bool wakeUpTaken = false;
                    try
                    {
                        // The slot is released again in the finally block just below, so each
                        // waiter passes the wake-up on to the next one; a cancelled waiter took
                        // none and passes none. The loop then checks IsApiReady again, so waking
                        // up does not by itself let a call through.
                        await BaseSource.ApiReadySemaphore.WaitAsync(ctoken);
                        wakeUpTaken = true;
                    }
                    catch (OperationCanceledException)
                    {
                        // Cancelling while waiting returns a BL OperationCancelledByUser error
                        // instead of throwing; this return comes before the outer try, so
                        // ReleaseIsAvailable is not called for this call.
                        result = new ApiCallCompletedEventArgs(null, new CallError(CallError.ErrorTypes.BL, (long)BLErrorCodes.OperationCancelledByUser, url, "Waiting for the API is canceled", login, password), APIActionCodes.NoAction);
                        return result;
                    }
                    finally
                    {
                        if (wakeUpTaken)
                            BaseSource.ApiReadySemaphore.Release();
                    }
                }
                Console.WriteLine("[CORE REQUEST READY]: " + url);
            }
            // A waitingCode of zero or below skips the availability check. CheckIsAvailable may
            // hand back a different token through its out parameter, and that token governs the
            // rest of the call.
            if (waitingCode > 0)
            {
                if (!source.CheckIsAvailable(waitingCode, ctoken, out ctoken))
                {
                    // Like the cancelled wait above, this return comes before the try, so no
                    // ReleaseIsAvailable runs when the check fails.
                    result = new ApiCallCompletedEventArgs(null, new CallError(CallError.ErrorTypes.BL, (long)BLErrorCodes.ManagerIsNotAvailable, url, null, login, password), APIActionCodes.NoAction);
                    return result;
                }
            }
            // lastError keeps the most recent HTTP status or parse error across server tries and
            // is preferred over the bare exception message when the final error is built.
            CallError lastError = null;
            // exceptionUrl tracks the last url actually tried, with the server tag filled in, so
            // the final error names where the failure happened.
            string exceptionUrl = url;
            try
            {
                // This throw happens before RequestSemaphore is touched; only the outer finally
                // runs, releasing the waiting code before the exception leaves the method.
                if (string.IsNullOrWhiteSpace(BaseSource.UserAgent))
                {
                    throw new InvalidOperationException("User Agent is not set");
                }
                // Index 0 asks CyclicSourceSelector for the starting server. The as cast gives
                // null for an entry that is not a CoreServer, and a null server skips the retry
                // loop.
                CoreServer currentCoreServer = BaseSource.CyclicSourceSelector(0, BaseSource.CoreIPs, ref BaseSource.CurrentIPIndex) as CoreServer;
                bool slotTaken = false;
                try
                {
                    // If this wait is cancelled, the catch below returns without a slot, and the
                    // finally releases RequestSemaphore only when one was taken.
                    await BaseSource.RequestSemaphore.WaitAsync(ctoken);
                    slotTaken = true;
                    int i = 0;
                    HttpContent content = null;
                    // With files, the body is multipart: form pairs with empty values are dropped,
                    // the rest become string parts, and each file is read fully into memory as a
                    // part named File. Without files, all pairs are form-url-encoded, and with
                    // neither there is no body. An exception from File.ReadAllBytes is not caught
                    // inside and leaves the method after both finally blocks run.
                    if (files != null)
                    {
                        content = new MultipartFormDataContent();
                        if (containtList != null)
                        {
                            foreach (KeyValuePair<string, string> current in containtList)
                            {
                                if (!string.IsNullOrEmpty(current.Value))
                                {
                                    ((MultipartFormDataContent)content).Add(new StringContent(current.Value), string.Format("\"{0}\"", current.Key));
                                }
                            }
                        }
                        foreach (string current2 in files)
                        {
                            ((MultipartFormDataContent)content).Add(new ByteArrayContent(File.ReadAllBytes(current2)), "File", "\"" + current2 + "\"");
                        }
                    }
                    else
                    {
                        if (containtList != null)
                        {
                            content = new FormUrlEncodedContent(containtList);
                        }
                    }
                    // i counts tries. The condition allows Count+1 passes, but the failure path
                    // returns once i reaches Count. With three servers, failures at i=1 and i=2
                    // continue, and the failure at i=3 goes to the final check, so at most three
                    // servers are tried.
                    while (i <= BaseSource.CoreIPs.Count<CoreServer>() && currentCoreServer != null)
                    {
                        string ex_message = "";
                        i++;
                        // SERVER_IP_TAG in the url is replaced by the text of the current server
                        // for each try.
                        string requestUrl = url.Replace(BaseSource.SERVER_IP_TAG, currentCoreServer.ToString());
                        exceptionUrl = requestUrl;
                        try
                        {
                            HttpRequestMessage request_message = new HttpRequestMessage(method, requestUrl);
                            BaseSource.SetDefaultMessageParams(request_message, BaseSource.DefaultRequestParams, login, password);
                            if (content != null)
                            {
                                request_message.Content = content;
                            }
                            var httpResponseMessage = await BaseSource.apiClient.SendAsync(request_message, ctoken);
                            using (httpResponseMessage)
                            {
                                // lastError is set before EnsureSuccessStatusCode throws, so the
                                // status code survives into the final error even though the catch
                                // keeps only the exception message.
                                if (!httpResponseMessage.IsSuccessStatusCode)
                                {
                                    lastError = new CallError(CallError.ErrorTypes.Network, (long)NetworkErrorCodes.HttpError, requestUrl, httpResponseMessage.StatusCode.ToString(), login, password);
                                }
                                httpResponseMessage.EnsureSuccessStatusCode();
                                // The primary address is updated only after a success status,
                                // since EnsureSuccessStatusCode has already thrown for any other
                                // response.
                                source._SetPrimaryAddress(httpResponseMessage);
                                string json = await httpResponseMessage.Content.ReadAsStringAsync();
                                ApiCallCompletedEventArgs apiCallCompletedEventArgs = await ParseApiResponse(json, requestUrl, login, password);
                                // For a CustomUserMessage API error, the modal is shown only if
                                // LockUnlockModalAlert.Wait succeeds within 10 ms, and
                                // ApiCheckTask is then called. When the wait fails, the modal is
                                // skipped. In both cases the error is still returned to the caller
                                // below.
                                if (apiCallCompletedEventArgs.Error != null && apiCallCompletedEventArgs.Error.ErrorType == CallError.ErrorTypes.API && apiCallCompletedEventArgs.Error.Code == (long)APIErrorCodes.CustomUserMessage)
                                {
                                    if (BaseSource.MODAL_USER_MESSAGE_EVENT != null)
                                    {
                                        if (BaseSource.LockUnlockModalAlert.Wait(10))
                                        {
                                            BaseSource.MODAL_USER_MESSAGE_EVENT.Invoke(source, new ModalUserMessageEventArgs(null, apiCallCompletedEventArgs.Error.Message, false));
                                            source.ApiCheckTask();
                                        }
                                    }
                                }
                                // A parse error is treated like a network failure: the throw lands
                                // in the general catch, which moves on to the next server, while
                                // lastError keeps the parse error for the final result.
                                if (apiCallCompletedEventArgs.Error != null && apiCallCompletedEventArgs.Error.ErrorType == CallError.ErrorTypes.Parse)
                                {
                                    lastError = apiCallCompletedEventArgs.Error;
                                    throw new Exception(string.Format("[{0}]: {1}", apiCallCompletedEventArgs.Error.Code, apiCallCompletedEventArgs.Error.Message));
                                }
                                // Other API errors and action codes go back to the caller as they
                                // are. SwitchToNextIp only advances the shared CurrentIPIndex for
                                // later calls, because this call returns right after.
                                if (apiCallCompletedEventArgs != null && apiCallCompletedEventArgs.ApiAction != APIActionCodes.NoAction)
                                {
                                    APIActionCodes apiAction = apiCallCompletedEventArgs.ApiAction;
                                    if (apiAction == APIActionCodes.SwitchToNextIp)
                                    {
                                        currentCoreServer = BaseSource.CyclicSourceSelector(i, BaseSource.CoreIPs, ref BaseSource.CurrentIPIndex) as CoreServer;
                                    }
                                    else if (apiAction == APIActionCodes.ReSelectSegment)
                                    {
                                        // This event is invoked without a null check and throws if
                                        // no handler is attached. The same holds for
                                        // NetworkTroubles below.
                                        BaseSource.reSelectSegmentNeededHandler.Invoke(source, null);
                                    }
                                }
                                result = apiCallCompletedEventArgs;
                                return result;
                            }
                        }
                        catch (OperationCanceledException ex)
                        {
                            // Cancellation is reported only when the exception's own token is
                            // cancelled; an OperationCanceledException whose token is not
                            // cancelled keeps its message and counts as a failed try.
                            CancellationToken token = ex.CancellationToken;
                            bool isCancellationRequested = token.IsCancellationRequested;
                            if (isCancellationRequested)
                            {
                                result = new ApiCallCompletedEventArgs(null, new CallError(CallError.ErrorTypes.BL, (long)BLErrorCodes.OperationCancelledByUser, requestUrl, "Task is canceled by token", login, password), APIActionCodes.NoAction);
                                return result;
                            }
                            ex_message = ex.Message;
                        }
                        catch (Exception ex2)
                        {
                            ex_message = ex2.Message;
                        }
                        // lastServer is cloned before the selector moves on, so the final check
                        // probes the server that just failed rather than the next one.
                        CoreServer lastServer = (CoreServer)currentCoreServer.Clone();
                        currentCoreServer = BaseSource.CyclicSourceSelector(i, BaseSource.CoreIPs, ref BaseSource.CurrentIPIndex) as CoreServer;
                        if (i < BaseSource.CoreIPs.Count<CoreServer>())
                        {
                            continue;
                        }
                        // After the last server fails, a failed check returns network error 3 with
                        // the check result. If the check passes, the last error is returned and
                        // NetworkTroubles is raised.
                        HttpServerCheckResult httpServerCheckResult = await source.CheckCanHttpRequest(lastServer, ctoken, login, password);
                        if (httpServerCheckResult.Result != CoreServer.Availabiltity.Available)
                        {
                            result = new ApiCallCompletedEventArgs(null, new CallError(CallError.ErrorTypes.Network, 3L, exceptionUrl, "Server is not available. Reason:" + httpServerCheckResult, login, password), APIActionCodes.NoAction);
                            return result;
                        }
                        CallError lastError2;
                        // A recorded HTTP or parse error wins; otherwise the message of the last
                        // exception becomes a GeneralError.
                        if (lastError == null)
                        {
                            lastError2 = new CallError(CallError.ErrorTypes.Network, (long)NetworkErrorCodes.GeneralError, exceptionUrl, ex_message, login, password);
                        }
                        else
                        {
                            lastError2 = lastError;
                        }
                        BaseSource.networkTroublesHandler.Invoke(source, null);
                        result = new ApiCallCompletedEventArgs(null, lastError2, APIActionCodes.NoAction);
                        return result;
                    }
                    // This is reached only when the loop never runs, for example with an empty
                    // CoreIPs or no current core server.
                    CallError lastError3;
                    if (lastError == null)
                    {
                        lastError3 = new CallError(CallError.ErrorTypes.Network, (long)NetworkErrorCodes.GeneralError, exceptionUrl, "All Servers passed are not available", login, password);
                    }
                    else
                    {
                        lastError3 = lastError;
                    }
                    BaseSource.networkTroublesHandler.Invoke(source, null);
                    result = new ApiCallCompletedEventArgs(null, lastError3, APIActionCodes.NoAction);
                    return result;
                }
                catch (OperationCanceledException)
                {
                    // Reached when the RequestSemaphore wait is cancelled. Unlike the other
                    // errors, this one carries no login or password.
                    result = new ApiCallCompletedEventArgs(null, new CallError(CallError.ErrorTypes.BL, (long)BLErrorCodes.OperationCancelledByUser, exceptionUrl, "Task is canceled by token", null, null), APIActionCodes.NoAction);
                    return result;
                }
                finally
                {
                    if (slotTaken)
                        BaseSource.RequestSemaphore.Release();
                }
            }
            finally
            {
                // Runs for every exit after the availability check, including the user agent
                // exception. It also runs when waitingCode is 0, where no check was made.
                source.ReleaseIsAvailable(waitingCode);
            }
        }
        /// <summary>
        /// Posts the form pairs or files through Administer_call and returns its result unchanged.
        /// </summary>
        public async Task<ApiCallCompletedEventArgs> POSTMethodAsync(string url, CancellationToken cancellationToken, string login, string password, int waitingCode = 0, List<KeyValuePair<string, string>> containtList = null, List<string> files = null, bool forced = false)
        {
            ApiCallCompletedEventArgs result = await this.Administer_call(url, cancellationToken, HttpMethod.Post, login, password, waitingCode, containtList, files, forced);
            return result;
        }
        /// <summary>
        /// A GET sends no body, so the form and file arguments are fixed to null.
        /// </summary>
        public async Task<ApiCallCompletedEventArgs> GETMethodAsync(string url, CancellationToken cancellationToken, string login, string password, int waitingCode = 0, bool forced = false)
        {
            ApiCallCompletedEventArgs result = await this.Administer_call(url, cancellationToken, HttpMethod.Get, login, password, waitingCode, null, null, forced);
            return result;
        }

    }
}
