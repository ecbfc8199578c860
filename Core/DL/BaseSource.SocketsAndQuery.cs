/*
 * Manages the three streaming websocket feeds (live bets, line bets, live scores) and runs the
 * HTTP GET and POST requests for the API. A socket is opened by first closing the one of the same
 * type, then choosing a shared server address once, building the socket and wiring four event
 * handlers. The error handler closes and reopens a socket. The close path removes those same
 * handlers before disposing the socket. HTTP requests all go through _query, which sends either a
 * multipart form carrying file attachments or a plain GET query or URL-encoded POST, and turns
 * transport exceptions into a result whose HttpStatus is Unused. Both _initializeWebSocket and
 * _query restart liveScoresReconnectTimer, so socket opens and API traffic share that timer.
 */
using Core.BL;
using System;
using System.Threading;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using WebSocket4Net;
using SuperSocket.ClientEngine;

namespace Core.DL
{
    public partial class BaseSource
    {
        /// <summary>
        /// Returns false only when an exception is caught and logged. A SocketType with no case
        /// below, such as Unknown, still closes any old socket and picks a server, but then returns
        /// true without opening anything. EventIds and SportIds are used only to build the URL.
        /// </summary>
        public static bool _initializeWebSocket(WebSocketType SocketType, long[] EventIds = null, long[] SportIds = null)
        {
            try
            {
                // Closing first means the handlers on the previous socket of this type are removed
                // before the field is overwritten below, so a stale socket cannot raise events
                // into them.
                CloseWebSocket(SocketType);

                // The address is picked once under the websocketServerLock lock so concurrent opens of different
                // socket types agree on one server; websocketReconnectCount restarts at 0 for that first pick.
                lock (websocketServerLock)
                {
                    if (currentWebsocketServer == null)
                    {
                        websocketReconnectCount = 0;
                        // The address comes from CyclicSourceSelector using attempt 0 and the
                        // shared index, which is passed by ref so the selector can move it.
                        currentWebsocketServer = (CoreWebsocketServer)CyclicSourceSelector(websocketReconnectCount, CoreWebsocketIPs, ref currentWebsocketServerIndex);
                    }
                }

                WebSocket Socket = null;
                // Each case stores the new socket in its own static field.
                // GetWebSocketTypebyInstance later maps event senders back to a type by comparing
                // against these fields.
                switch (SocketType)
                {
                    case WebSocketType.LiveBets:
                        Socket = new WebSocket(_GetWebSocketUrl(SocketType, EventIds, SportIds), String.Empty, (List<KeyValuePair<string, string>>)null, (List<KeyValuePair<string, string>>)null, userAgent, "", WebSocketVersion.None, (System.Net.EndPoint)null);
                        LiveBetsWebSocketInstance = Socket;
                        break;
                    case WebSocketType.LineBets:
                        Socket = new WebSocket(_GetWebSocketUrl(SocketType, EventIds, SportIds), String.Empty, (List<KeyValuePair<string, string>>)null, (List<KeyValuePair<string, string>>)null, userAgent, "", WebSocketVersion.None, (System.Net.EndPoint)null);
                        LineBetsWebSocketInstance = Socket;
                        break;
                    case WebSocketType.LiveScores:
                        Socket = new WebSocket(_GetWebSocketUrl(SocketType, EventIds, SportIds), String.Empty, (List<KeyValuePair<string, string>>)null, (List<KeyValuePair<string, string>>)null, userAgent, "", WebSocketVersion.None, (System.Net.EndPoint)null);
                        LiveScoresWebSocketInstance = Socket;
                        break;
                }
                if (Socket == null)
                    return true;
                // These four subscriptions must match the four removals in CloseWebSocketInternal
                // exactly. Otherwise a disposed socket keeps its handlers attached.
                Socket.Opened += _WebSocketOpenedHandler;
                Socket.Error += LiveBetsWebSocketInstance_Error;
                Socket.Closed += LiveBetsWebSocketInstance_Closed;
                Socket.MessageReceived += WebsocketServerConnectedServerEventHandler;
                // With automatic pings every 10 intervals, the library keeps the connection
                // exercised even when the server sends nothing.
                Socket.EnableAutoSendPing = true;
                Socket.AutoSendPingInterval = 10;
                Socket.Open();
                // Only the live-bets and live-scores feeds restart a timer here; line bets get
                // none, matching CloseWebSocketInternal, which stops only liveBetsReconnectTimer and liveScoresReconnectTimer.
                if (SocketType == WebSocketType.LiveBets)
                {
                    liveBetsReconnectTimer.Stop();
                    liveBetsReconnectTimer.Start();
                }
                else if (SocketType == WebSocketType.LiveScores)
                {
                    liveScoresReconnectTimer.Stop();
                    liveScoresReconnectTimer.Start();
                }
            }
            catch (Exception Ex)
            {
                Logging.Error(Ex.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Does nothing when CanUseWebSocket is false. The internal version below skips that check.
        /// </summary>
        public static void CloseWebSocket(WebSocketType SocketType)
        {
            if (!CanUseWebSocket)
            {
                return;
            }

            CloseWebSocketInternal(SocketType);
        }

        /// <summary>
        /// Stops the reconnect timer for the type before touching the socket. Any exception from
        /// Close or Dispose is logged and swallowed, so callers such as _initializeWebSocket
        /// continue.
        /// </summary>
        private static void CloseWebSocketInternal(WebSocketType SocketType)
        {
            try
            {
                // The type is looked up once at the start. The static field still refers to the
                // disposed socket afterwards, until _initializeWebSocket replaces it.
                var Socket = GetWebSocketByType(SocketType);

                switch (SocketType)
                {
                    case WebSocketType.LiveBets:
                        liveBetsReconnectTimer.Stop();
                        break;
                    case WebSocketType.LiveScores:
                        liveScoresReconnectTimer.Stop();
                        break;
                }

                if (Socket != null)
                {
                    // Handlers are removed before Close, so events raised while this instance
                    // shuts down reach none of them. The Error handler, for example, would
                    // otherwise start a reopen.
                    Socket.Opened -= _WebSocketOpenedHandler;
                    Socket.Error -= LiveBetsWebSocketInstance_Error;
                    Socket.Closed -= LiveBetsWebSocketInstance_Closed;
                    Socket.MessageReceived -= WebsocketServerConnectedServerEventHandler;
                    Socket.Close();
                    Socket.Dispose();
                }
            }
            catch (Exception ex)
            {
                Logging.Error(ex.Message);
            }
        }

        /// <summary>
        /// Custom accessors keep subscribers in the static processLogHandler delegate, which
        /// LiveBetsWebSocketInstance_ClosedAsync raises.
        /// </summary>
        public static event EventHandler ProcessLogEvent
        {
            add { processLogHandler += value; }
            remove { processLogHandler -= value; }
        }

        /// <summary>
        /// Serves every socket type, not only live bets, because _initializeWebSocket attaches it
        /// to all three. As an async void handler, any exception after the await is not returned to
        /// the caller.
        /// </summary>
        private static async void LiveBetsWebSocketInstance_Error(object instance, SuperSocket.ClientEngine.ErrorEventArgs e) {
            if (!CanUseWebSocket) return;

            WebSocketType SocketType = GetWebSocketTypebyInstance(instance);
            // Unknown means the sender is not one of the current three instances, for example a
            // socket already replaced. It also results when websockets are disabled, so nothing is
            // reopened in those cases.
            if (SocketType == WebSocketType.Unknown)
                return;

            CloseWebSocket(SocketType);
            await Task.Delay(200);

            // The reopen passes no EventIds or SportIds, so the URL is built as for null filters
            // whatever the socket was first opened with.
            _initializeWebSocket(SocketType);
        }

        /// <summary>
        /// Reports the socket as down through onWsStatus before notifying log subscribers, and does
        /// nothing when websockets are disabled.
        /// </summary>
        private static async Task LiveBetsWebSocketInstance_ClosedAsync(WebSocket w)
        {
            if (CanUseWebSocket)
            {
                await onWsStatus(w, false);

                // Copying the delegate to a local first means a subscriber removed between the
                // null check and the call cannot make the call fail.
                EventHandler currentHandler = processLogHandler;
                if (currentHandler != null)
                {
                    currentHandler(w, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Compares by reference, checking live bets first, then line bets, then live scores.
        /// </summary>
        static WebSocketType GetWebSocketTypebyInstance(object Instance)
        {
            if (!CanUseWebSocket)
            {
                return WebSocketType.Unknown;
            }

            var SocketType = WebSocketType.Unknown;
            if (Instance == LiveBetsWebSocketInstance)
            {
                SocketType = WebSocketType.LiveBets;
            }
            else if (Instance == LineBetsWebSocketInstance)
            {
                SocketType = WebSocketType.LineBets;
            }
            else if (Instance == LiveScoresWebSocketInstance)
            {
                SocketType = WebSocketType.LiveScores;
            }
            return SocketType;
        }

        public Task<ApiCallCompletedEventArgs> ApiCheckTask(CancellationToken token)
        {
            // Both parts are constants, so the URL is joined at compile time. The request is a
            // plain GET with default options.
            const string Url = InternetApiUrls.ApiServiceUrl + InternetApiUrls.T3;
            return GetApiRequestTask(Url, token);
        }

        static bool isProxyOn
        {
            get { return proxyOn; }
            // Setting the same value again does nothing. Turning the proxy on calls
            // ResetProxy(torProxy, true) before the flag is stored, while turning it off only
            // clears the flag.
            set
            {
                if (proxyOn == value) return;
                if (value)
                    ResetProxy(torProxy, true);

                proxyOn = value;
            }
        }

        /// <summary>
        /// Returns null when a file cannot be read or when the method is neither GET nor POST. A
        /// thrown exception instead yields an ApiCallCompletedEventArgs whose HttpStatus is Unused.
        /// </summary>
        async Task<ApiCallCompletedEventArgs> _query(string sUrl, CancellationToken ExternalToken, HttpMethod method, string clientUserAgent, string clientHash,
            int RequestType, List<KeyValuePair<string, string>> PostData = null, List<string> Files = null, bool sources = false)
        {
            // Post, Get 공용 함수이다. 변경시 동시에 살펴보도록 한다.

            ApiCallCompletedEventArgs ARGS;
            // Only RequestType 0 sends VersionUpInfo.CustomCookies. Other request types get a
            // client with null cookies.
            using (var client = new HttpClientWrap(RequestType == 0 ? VersionUpInfo.CustomCookies : null))
            {
                client.AllowAutoRedirect = false;
                client.UserAgent = userAgent;
                // CurrTimeout is read as milliseconds, so for example 30000 becomes a 30-second
                // timeout.
                client.Timeout = TimeSpan.FromSeconds(this.CurrTimeout / 1000);

                if (!String.IsNullOrWhiteSpace(clientHash))
                {
                    client.DefaultRequestHeaders.Add(InternetApiUrls.ClientHashKey, clientHash);
                }
                if (!String.IsNullOrEmpty(clientUserAgent))
                {
                    client.DefaultRequestHeaders.Add(InternetApiUrls.ClientUserAgentKey, clientUserAgent);
                }

                // Each API request restarts liveScoresReconnectTimer, the same timer that is restarted when the
                // live-scores socket opens.
                liveScoresReconnectTimer.Stop();
                // Stopping and then starting restarts the timer's countdown from zero.
                liveScoresReconnectTimer.Start();

                // 첨부 파일 확인
                if (Files != null && Files.Count > 0) {

                    // 헤더 설정
                    // 바운더리용 난수
                    Random r = new Random();
                    // The random numbers make the boundary unlikely to appear inside the form
                    // values or file bytes.
                    string sFormDataBoundary = $"smartHTMLv2-form-boundary-{ r.Next() }-{ r.NextDouble() }";

                    client.DefaultRequestHeaders.Add("Content-Type",
                                                     $"multipart/form-data; boundary={sFormDataBoundary}");

                    bool bFails = false;

                    // 바디 생성
                    MultipartFormDataContent Actions = new MultipartFormDataContent(sFormDataBoundary);

                    // 바디 추가
                    for (int i = 0; i < PostData.Count; ++i) {
                        var IP = PostData[i];
                        Actions.Add(new StringContent(IP.Value), IP.Key);
                    }

                    // 각 파일에 대해 체크 및 형변환
                    byte[][] FilesContent = new byte[Files.Count][];
                    // Null paths are skipped and leave a null slot. The first read failure stops
                    // the loop and marks the whole request as failed.
                    for (int i = 0; i < Files.Count; ++i) {
                        string SF = Files[i];
                        if (SF != null) {
                            try {
                                // 파일 바디 생성
                                FilesContent[i] = File.ReadAllBytes(SF);

                            } catch (Exception fex) {
                                Logging.Error($"{ fex } FAILS TO APPEND {SF}");

                                bFails = true;
                                break;
                            }
                        }
                    }

                    // 정상 파일들에 대한 바디 추가
                    if (!bFails) {
                        // Empty files are skipped, and each part is named with the file's original
                        // index. For example, the paths [a, null, b] produce parts image0 and
                        // image2.
                        for (int i = 0; i < FilesContent.Length; ++i) {
                            byte[] baFile = FilesContent[i];
                            if (baFile != null) {
                                if (baFile.Length == 0) {
                                    continue;
                                }

                                string FN = Path.GetFileName(Files[i]);
                                HttpContent content = new StreamContent(new MemoryStream(baFile));
                                content.Headers.Add("Content-Disposition", $"form-data; name=\"image{ i }\"; filename=\"{ FN }\"");
                                Actions.Add(content);
                            }
                        }
                    }

                    // 에러 발생시 전체 전송을 하지 않는다.
                    if (bFails) {
                        return null;
                    }

                    // 모두 끝난 바디를 최종 Request Content에 입력
                    Logging.Log($"[CONTENT TO APPEND] {Actions.ToString()}");

                    // 바디를 보낸다.
                    try
                    {
                        var basicResult = await client.SendFormAsync(sUrl, Actions, ExternalToken);
                        ARGS = await HandleMessage(sUrl, basicResult, RequestType, sources);
                    }
                    catch (Exception e)
                    {
                        Logging.Log("[Query error #00002] :" + e.Message +
                                    " Url: " + sUrl + ", method: " + method +
                                    ", _isProxyOn: " + isProxyOn);
                        // The status passed to New is immediately replaced by Unused, which is
                        // what callers receive when sending fails.
                        ARGS = ApiCallCompletedEventArgs.New(HttpStatusCode.ProxyAuthenticationRequired);
                        ARGS.HttpStatus = HttpStatusCode.Unused;
                    }

                    return ARGS;
                }

                // 일반 데이터
                try
                {
                    HttpResponseMessage response = null;

                    if (method == HttpMethod.Get)
                    {
                        if (PostData != null && PostData.Count > 0)
                        {
                            // For a GET, PostData is not sent as a body. Instead it is appended as
                            // the query string built by ToMessage.
                            sUrl += ("?" + PostData.ToMessage());
                        }
                        response = await
                            client.__GetAsync(sUrl, ExternalToken).ConfigureAwait(false);
                    }
                    else if (method == HttpMethod.Post)
                    {
                        var enc = new FormUrlEncodedContent(PostData);
                        response = await client.__PostAsync(sUrl, enc, ExternalToken);
                    }

                    if (response == null)
                    {
                        return null;
                    }

                    ARGS = await HandleMessage(sUrl, response, RequestType, sources);

                    response.Dispose();
                }
                catch (Exception e)
                {
                    Logging.Log("[Query error #00003] :" + e.Message +
                                " Url: " + sUrl + ", method: " + method +
                                ", _isProxyOn: " + isProxyOn);
                    ARGS = ApiCallCompletedEventArgs.New(HttpStatusCode.ProxyAuthenticationRequired);
                    ARGS.HttpStatus = HttpStatusCode.Unused;
                }

                return ARGS;
            }
        }

        /// <summary>
        /// Calling StartNew with an async delegate yields a task that wraps another task. Result
        /// waits only for the outer one, which finishes once the delegate reaches its first await,
        /// and the inner request task is then awaited. The forced parameter does not affect the
        /// request.
        /// </summary>
        async public Task<ApiCallCompletedEventArgs> GetApiRequestTask(string sUrl, CancellationToken ExternalToken,
                                                                         string clientUserAgent = null, string clientHash = null,
                                                                         int RequestType = 0, bool forced = false, bool sources = false)
        {
            return await Task.Factory.StartNew(async delegate
            {
                return await _query(sUrl, ExternalToken, HttpMethod.Get, clientUserAgent, clientHash, RequestType, null, null, sources);
            }, ExternalToken).Result;
        }

        /// <summary>
        /// Uses the same outer and inner task pattern as GetApiRequestTask. A non-empty files list
        /// sends a multipart form instead of URL-encoded data.
        /// </summary>
        async public Task<ApiCallCompletedEventArgs> PostApiRequestTask(string sUrl, List<KeyValuePair<string, string>> postData,
            CancellationToken ExternalToken, List<string> files = null, string clientUserAgent = null, string clientHash = null, int RequestType = 0, bool sources = false)
        {
            return await Task.Factory.StartNew(async delegate
            {
                return await _query(sUrl, ExternalToken, HttpMethod.Post, clientUserAgent, clientHash, RequestType, postData, files, sources);

            }, ExternalToken).Result;
        }

        /// <summary>
        /// Returns false for Unknown and for any other value not listed.
        /// </summary>
        public static bool IsWsActive(WebSocketType wsType)
        {
            switch (wsType)
            {
                case WebSocketType.LiveBets:
                    return BaseSource.IsLiveBetsWsActive;
                case WebSocketType.LineBets:
                    return BaseSource.IsLineBetsWsActive;
                case WebSocketType.LiveScores:
                    return BaseSource.IsLiveScoresWsActive;
            }

            return false;
        }
    }
}
