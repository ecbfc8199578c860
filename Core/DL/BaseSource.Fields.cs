/*
 * Declares the shared static state of the request layer and the HTTP plumbing that uses it. A call
 * goes through HttpClientWrap, which replaces the server tag in its URL with the current core
 * server at send time. That server is the entry of CoreIPs at CurrentIPIndex, read through
 * CyclicSourceSelector. A transport failure, or a reply whose API action is SwitchToNextIp,
 * advances that index, so later calls go to the next server. For web sockets, timers reopen
 * existing but inactive feeds and ping active ones, and onWsStatus raises the lost or set handlers
 * and reconnects a lost feed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Core.BL;
using WebSocket4Net;
using Timer = System.Timers.Timer;

namespace Core.DL
{
	/// <summary>
	/// The state of the request layer: URL bases, request paths, locks, timers and the HTTP plumbing.
	/// </summary>
	public partial class BaseSource
	{
		#region URL bases and request paths

		/// <summary>
		/// Every one of these names is BASE_URL, so changing BASE_URL changes all of them at once.
		/// </summary>
		protected const string ServerUrl = BASE_URL;
		protected const string ApiUrl = BASE_URL;
		protected const string API_HOST = BASE_URL;
		protected const string API_BASE_URL = BASE_URL;
		protected const string API_URI = BASE_URL;
		protected const string API_LINK = BASE_URL;
		protected const string API_DEMO_HOST = BASE_URL;
		protected const string baseUrl = BASE_URL;

		/// <summary>
		/// APP_PART followed by APP_ID forms the query fragment "&amp;app_id=1".
		/// </summary>
		protected const string APP_PART = "&app_id=";
		protected const string APP_ID = "1";
		protected const string CAPTION_VESION_BOOK_ON_NET = "book=1";

		/// <summary>
		/// The file on the device's external storage that can override the core servers.
		/// </summary>
		public const string CONST_COREIP_FNAME = "/coreservers.json";

		/// <summary>
		/// Paths with {n} placeholders are string.Format templates, e.g. API_METHOD_AUTH with
		/// "user", 2 and "d1" gives "/auth?login=user&amp;group=2&amp;device_id=d1".
		/// </summary>
		public static string API_METHOD_GET_REGISTRATION_FORM = "/registration_form";
		public static string API_METHOD_SET_ACCOUNT_DETAILS = "/set_account_details?token={0}";
		public static string API_METHOD_SET_ACCOUNT_DOCS_DETAILS = "/set_account_docs_details?token={0}&upl={1}";
		public static string API_METHOD_GET_IS_REGION_ALLOWED = "/region_allowed?lat={0}&lon={1}";
		public static string API_METHOD_GET_IS_REGION_ALLOWED_BY_ID = "/region_allowed?country={0}";
		public static string API_METHOD_STANDART_CHRG_SMS_REQUEST = "/sms_request";
		public static string API_METHOD_ADD_MESSAGE = "/messages/add?id={0}&access_token={1}&device_id={2}";
		public static string API_METHOD_LIST_MESSAGES = "/messages/list?id={0}&access_token={1}&device_id={2}";
		public static string API_METHOD_AUTH = "/auth?login={0}&group={1}&device_id={2}";
		public static string API_METHOD_CALL_OPERATOR = "/call_operator?device_id={0}";
		public static string API_METHOD_SEND_MAIL = "/send_mail?group={0}&device_id={1}";
		public static string API_METHOD_HISTORY = "/history?id={0}&access_token={1}&device_id={2}";
		public static string API_METHOD_CLOSE_SESSION = "/close_session?id={0}&access_token={1}&device_id={2}";

		/// <summary>
		/// Initializing this field runs AssignApiMethods during static initialization of
		/// BaseSource; the stored true has no other role.
		/// </summary>
		private static readonly bool apiMethodsAssigned = AssignApiMethods();

		/// <summary>
		/// Always returns true; its work is the assignments to the path fields declared with the
		/// rest of the class.
		/// </summary>
		private static bool AssignApiMethods()
		{
			API_METHOD_RESET_PAYPASS = "/reset_paypass?token={0}";
			API_METHOD_GET_PAYPASS = "/get_paypass?token={0}";
			API_METHOD_CHECK_PAYPASS_STATUS = "/check_paypass_status?token={0}";
			// This line copies the value just assigned above it, so both names send to one
			// endpoint; moving it before that assignment would copy the earlier value instead.
			API_METHOD_CHACK_PAYPASS_STATUS = API_METHOD_CHECK_PAYPASS_STATUS;
			API_METHOD_GET_TOKEN = "/get_token?login={0}&device_id={1}";
			API_METHOD_RENEW_TOKEN = "/renew_token?token={0}";
			API_METHOD_GET_ACCOUNT_INFO = "/account_info?token={0}";
			API_METHOD_GET_ACCOUNT_DETAILS = "/account_details?token={0}";
			API_METHOD_GET_ACCOUNT_DOC_DETAILS = "/account_doc_details?token={0}&upl={1}";
			API_METHOD_CHECK_VIDEO_TRANSLATION_AVAILABILITY = "/translation_available?token={0}&translation_id={1}&event_id={2}";
			API_METHOD_CHECK_VIDEO_TRANSLATION_STATE = "/translation_state?token={0}&event_id={1}&key={2}&hash={3}&watch_status={4}&translation_id={5}";
			API_METHOD_GET_ADDITIONAL_MENU_CONTENT = "/additional_menu_content";
			// The trailing "?" lets a query string, such as ToMessage produces, be appended
			// directly.
			API_METHOD_GET_ADDITIONAL_MENU_PAGE = "/additional_menu_page?";
			// This path alone carries BASE_URL in front of it, so it is a full address rather than
			// a bare path.
			API_METHOD_GET_SOURCES = BASE_URL + "/sources";
			API_METHOD_OFFLINE_SPORT_TYPES = "/offline_sport_types";
			API_METHOD_LIVE_SPORT_TYPES = "/live_sport_types";
			API_METHOD_OFFLINE_CHAMPIONSHIPS = "/offline_championships";
			API_METHOD_OFFLINE_EVENTS_DETAILED = "/offline_events_detailed";
			API_METHOD_OFFLINE_EXTRAS = "/offline_extras";
			API_METHOD_LIVE_EVENTS = "/live_events";
			API_METHOD_LIVE_EVENTS_DETAILED = "/live_events_detailed";
			API_METHOD_LIVE_FUTURE_EVENTS_LIST = "/live_future_events";
			API_METHOD_TOTOS_CURRENT_LIST = "/totos_current";
			API_METHOD_TOTOS_ARCHIVE_LIST = "/totos_archive";
			API_METHOD_TOTO_BETS_LIST = "/toto_bets_list";
			API_METHOD_TOTO_CHECKOUT = "/toto_checkout";
			API_METHOD_TOTO_BETS = "/toto_bets";
			API_METHOD_TOTO_WIN_BETS = "/toto_win_bets";
			API_METHOD_MAKE_QUICK_BET = "/make_quick_bet";
			API_METHOD_ADD_LIVECART_ITEM = "/add_livecart_item";
			API_METHOD_REMOVE_LIVECART_ITEM = "/remove_livecart_item";
			API_METHOD_CLEAR_LIVECART = "/clear_livecart";
			API_METHOD_LIST_LIVECART = "/list_livecart";
			API_METHOD_CHECKOUT_LIVECART = "/checkout_livecart";
			API_METHOD_GET_LIVECART_ITEM_SYMBOLS = "/livecart_item_symbols";
			API_METHOD_ADD_CART_ITEM = "/add_cart_item";
			API_METHOD_REMOVE_CART_ITEM = "/remove_cart_item";
			API_METHOD_CLEAR_CART = "/clear_cart";
			API_METHOD_LIST_CART_ITEMS = "/list_cart_items";
			API_METHOD_CHECKOUT_CART = "/checkout_cart";
			API_METHOD_CHECKLIST_CART = "/checklist_cart";
			API_METHOD_GET_CART_ITEM_SYMBOLS = "/cart_item_symbols";
			API_METHOD_GET_LIVE_CHECKOUT_STATUS = "/live_checkout_status";
			API_METHOD_GET_OFFLINE_CHECKOUT_STATUS = "/offline_checkout_status";
			API_METHOD_ADD_HYBRID_CART = "/hybrid_cart_add";
			API_METHOD_LIST_HYBRID_CART = "/hybrid_cart_list";
			API_METHOD_CHECKOUT_HYBRID_CART = "/hybrid_cart_checkout";
			API_METHOD_QUICK_HYBRID_CART = "/hybrid_cart_quick";
			// Paging templates take page, per_page and token, e.g. 2, 20 and "t" give
			// "/operations?page=2&per_page=20&token=t"; current bets add tz as {3}, and calculated
			// bets add date as {3} and tz as {4}.
			API_METHOD_GET_OPERATIONS = "/operations?page={0}&per_page={1}&token={2}";
			API_METHOD_GET_WITHDRAWALS = "/withdrawals?page={0}&per_page={1}&token={2}";
			API_METHOD_GET_CURRENT_BETS = "/current_bets?page={0}&per_page={1}&token={2}&tz={3}";
			API_METHOD_GET_CALCULATED_BETS = "/calculated_bets?page={0}&per_page={1}&token={2}&date={3}&tz={4}";
			API_METHOD_CANCEL_WITHDRAWAL = "/cancel_withdrawal?id={0}&token={1}";
			API_METHOD_GET_URL_FOR_CUPIS = "/url_for_cupis?id={0}&token={1}";
			API_METHOD_GET_AVAILABLE_DEPOSIT_SYSTEMS = "/deposit_systems";
			API_METHOD_GET_AVAILABLE_WITHDRAW_SYSTEMS = "/withdraw_systems";
			API_METHOD_GET_DEPOSIT_PAYMENT_FORM = "/deposit_form?access_token={0}&paySysId={1}";
			API_METHOD_GET_WITHDRAW_PAYMENT_FORM = "/withdraw_form?access_token={0}&paySysId={1}";
			API_METHOD_MAKE_DEPOSIT = "/make_deposit";
			API_METHOD_MAKE_WITHDRAW = "/make_withdraw";
			API_METHOD_REFRESH_CAPTURE = "/refresh_captcha";
			API_METHOD_GET_NOTIFICATIONS = "/notifications?";
			API_METHOD_MARK_NOTIFICATION_READED = "/notification_read?";
			API_METHOD_GET_SCORES = "/scores";
			API_METHOD_GET_LIVESCORES = "/livescores";
			API_METHOD_GET_EVENT_STATS = "/event_stats";
			API_METHOD_GET_EVENT_STATS_PAGE = "/event_stats_page";
			API_METHOD_GET_TOURNAMENT_GRID = "/tournament_grid";
			API_METHOD_GET_SERVER_TIME = "/server_time";
			API_METHOD_GET_USER_SETTINGS = "/user_settings";
			API_METHOD_UPDATE_USER_SETTINGS = "/update_user_settings";
			API_METHOD_GET_UPDATE_INFO = "/update_info";
			API_METHOD_GET_SEGMENTS = "/segments";
			API_METHOD_GET_CASSES_LIST = "/casses";
			return true;
		}

		#endregion

		/// <summary>
		/// Starts the request layer with empty server lists: the app fills them from its setting and the
		/// sources the servers send.
		/// </summary>
		static void LoadServers()
		{
			// Fresh empty lists replace any earlier ones, and a new BaseSource becomes _me.
			CoreIPAddresses = new List<string>();
			CoreServers = new List<CoreServer>();
			CoreWebsocketIPAddresses = new List<CoreWebsocketServer>();
			_me = new BaseSource();
		}

		#region Cipher of the server lists

		private const string cipherKey = "core-sources-key";
		private const string cipherSalt = "core-sources-salt";
		private const string cipherVector = "core-sources-vector";

		#endregion

		#region State

		private static readonly object serverIndexLock = new object();
		private static readonly object websocketServerLock = new object();
		private static readonly object lockLIVEupdate = new object();

		private static string userAgent;
		private static string userAgentFamily;
		private static string userAgentVersion;
		private static string cud;
		private static string term;
		private static bool proxyOn;

		/// <summary>
		/// The handlers start as the Ignore* methods rather than null, so they can be invoked
		/// without a null check, as HandleMessage does with reSelectSegmentNeededHandler.
		/// </summary>
		private static EventHandler networkTroublesHandler = IgnoreNetworkTroubles;
		private static EventHandler sourcesSynchronizedHandler = IgnoreSourcesSynchronized;
		private static EventHandler reSelectSegmentNeededHandler = IgnoreReSelectSegment;
		private static EventHandler processLogHandler = IgnoreProcessLog;

		public static event EventHandler ApiErrorReceived;

		/// <summary>
		/// Index of the current core server in CoreIPs; moved on by a failed call or by SwitchToNextIp.
		/// </summary>
		public static int CurrentIPIndex;

		static bool IsApiReady = true;
		/// <summary>
		/// RequestSemaphore admits up to 8 holders at once, and the others admit one.
		/// ApiCheckSemaphore is built without a maximum, so extra Release calls can raise its count
		/// above 1, which the (1, 1) semaphores do not allow.
		/// </summary>
		static readonly SemaphoreSlim ApiReadySemaphore = new SemaphoreSlim(1, 1);
		static readonly SemaphoreSlim RequestSemaphore = new SemaphoreSlim(8, 8);
		static readonly SemaphoreSlim LockUnlockModalAlert = new SemaphoreSlim(1, 1);
		static readonly SemaphoreSlim ApiCheckSemaphore = new SemaphoreSlim(1);
		/// <summary>
		/// Headers added to every server check by SetDefaultMessageParams; it starts empty.
		/// </summary>
		static readonly Dictionary<string, string> DefaultRequestParams = new Dictionary<string, string>();

		private static bool getSourcesAllowed = true;
		private static readonly SemaphoreSlim getSourcesSemaphore = new SemaphoreSlim(1, 1);
		private static bool success;

		/// <summary>
		/// Timeout for CheckCanHttpRequest in milliseconds, 8000 here; a subclass can override it.
		/// </summary>
		protected virtual int CurrTimeout
		{
			get { return 8000; }
		}

		#endregion

		#region Web sockets

		private static CoreWebsocketServer currentWebsocketServer;
		private static int websocketReconnectCount;
		private static int currentWebsocketServerIndex;

		/// <summary>
		/// The check and ping timers iterate these keys, so a feed type missing here is never
		/// checked or pinged.
		/// </summary>
		internal static readonly Dictionary<WebSocketType, string> webSocketPaths = new Dictionary<WebSocketType, string>
		{
			{ WebSocketType.LiveBets, "live" },
			{ WebSocketType.LineBets, "line" },
			{ WebSocketType.LiveScores, "scores" }
		};

		private const int MaxWsReconnectTimeInSeconds = 60;

		/// <summary>
		/// Reconnect seconds per feed, each starting at 5.
		/// </summary>
		private static readonly Dictionary<WebSocketType, int> WsReconnectionSeconds = new Dictionary<WebSocketType, int>
		{
			{ WebSocketType.LiveBets, 5 },
			{ WebSocketType.LineBets, 5 },
			{ WebSocketType.LiveScores, 5 }
		};

		private static readonly object WsMessageLock = new object();
		private static int PendingWsMessages;
		private static CancellationTokenSource WsMessageCancellation = new CancellationTokenSource();
		private static readonly SemaphoreSlim WsMessageSemaphore = new SemaphoreSlim(1, 1);

		/// <summary>
		/// Reconnect timers: each runs out when its feed has been silent for a minute.
		/// </summary>
		private static readonly Timer liveBetsReconnectTimer = CreateReconnectTimer(LiveBetsReconnectTimer_Elapsed);
		private static readonly Timer liveScoresReconnectTimer = CreateReconnectTimer(LiveScoresReconnectTimer_Elapsed);

		/// <summary>
		/// Both timers are created stopped; once started, they fire every 30 s and every 10 s
		/// respectively, because AutoReset defaults to true.
		/// </summary>
		private static readonly Timer webSocketCheckTimer = new Timer(30000);
		private static readonly Timer webSocketPingTimer = new Timer(10000);

		/// <summary>
		/// Each timer is created stopped, waits 60000 ms and fires once because AutoReset is false,
		/// so it has to be started again for another period.
		/// </summary>
		private static Timer CreateReconnectTimer(System.Timers.ElapsedEventHandler handler)
		{
			var timer = new Timer(60000) { AutoReset = false };
			timer.Elapsed += handler;
			return timer;
		}

		/// <summary>
		/// Reopens a feed whose socket is there but no longer open.
		/// </summary>
		private static void WebSocketCheckTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			foreach (WebSocketType type in webSocketPaths.Keys)
			{
				// A feed with no socket is skipped; only a socket that exists but is not active is
				// reopened.
				if (GetWebSocketByType(type) != null && !IsWsActive(type))
				{
					_initializeWebSocket(type);
				}
			}
		}

		/// <summary>
		/// Keeps the open sockets alive.
		/// </summary>
		private static void WebSocketPingTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			foreach (WebSocketType type in webSocketPaths.Keys)
			{
				if (IsWsActive(type))
				{
					// Sends an empty text frame to keep the connection alive; the IsWsActive check
					// above limits this to active sockets.
					GetWebSocketByType(type).Send(string.Empty);
				}
			}
		}

		/// <summary>
		/// Event handlers must return void, so this handler awaits the Task-returning method; `as`
		/// gives null when the sender is not a WebSocket.
		/// </summary>
		private static async void LiveBetsWebSocketInstance_Closed(object sender, EventArgs e)
		{
			await LiveBetsWebSocketInstance_ClosedAsync(sender as WebSocket);
		}

		/// <summary>
		/// Tells the subscribers that a feed was lost or set, and reconnects a lost one.
		/// </summary>
		private static async Task onWsStatus(WebSocket socket, bool connected)
		{
			var type = GetWebSocketTypebyInstance(socket);
			// Sockets that map to no known feed are ignored, so neither handler fires for them.
			if (type == WebSocketType.Unknown)
			{
				return;
			}
			if (connected)
			{
				webSocketConnectionSetHandler.Invoke(socket, type);
			}
			else
			{
				webSocketConnectionLostHandler.Invoke(socket, type);
				// The reconnect starts only after the subscribers have been told of the loss.
				await ReconnectWebSocketAsync(socket);
			}
		}

		#endregion

		#region HTTP

		/// <summary>
		/// The core server that calls go to now.
		/// </summary>
		protected static CoreServer CurrentCoreServer
		{
			// Passes 0 where SwitchToNextCoreServer passes 1, so reading does not advance the
			// index; the `as` cast gives null when the entry is not a CoreServer.
			get { return CyclicSourceSelector(0, CoreIPs, ref CurrentIPIndex) as CoreServer; }
		}

		/// <summary>
		/// Moves the calls on to the next core server.
		/// </summary>
		protected static void SwitchToNextCoreServer()
		{
			// With no servers the index is left as it is.
			if (CoreIPs.Length > 0)
			{
				CyclicSourceSelector(1, CoreIPs, ref CurrentIPIndex);
			}
		}

		/// <summary>
		/// Puts the current core server, with its scheme, in place of the server tag of a URL.
		/// </summary>
		protected static string ResolveServerUrl(string url)
		{
			var server = CurrentCoreServer;
			// With no current server the URL comes back unchanged, tag included.
			return server == null ? url : ResolveServerUrl(url, server);
		}

		/// <summary>
		/// Puts a server, with its scheme, in place of the server tag of a URL.
		/// </summary>
		private static string ResolveServerUrl(string url, CommonCoreServer server)
		{
			return url.Replace("https://" + SERVER_IP_TAG, server.BaseUrl).Replace(SERVER_IP_TAG, server.ToString());
		}

		private static HttpClientHandler CreateHandler(CookieContainer cookies, bool allowAutoRedirect)
		{
			// WebProxy is used when set, otherwise torProxy; UseProxy is off only when both are
			// null.
			var handler = new HttpClientHandler
			{
				AllowAutoRedirect = allowAutoRedirect,
				Proxy = WebProxy ?? torProxy,
				UseProxy = (WebProxy ?? torProxy) != null,
				UseCookies = cookies != null,
				ServerCertificateCustomValidationCallback = (message, certificate, chain, errors) => ValidateServerCertficates(message, certificate, chain, errors)
			};
			// A cookie container is attached only when one is given; CheckCanHttpRequest passes
			// null, so its check carries no cookies.
			if (cookies != null)
			{
				handler.CookieContainer = cookies;
			}
			// Decompression is turned on only where the handler supports it; there, GZip and
			// Deflate replies arrive already decoded.
			if (handler.SupportsAutomaticDecompression)
			{
				handler.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
			}
			return handler;
		}

		static void GetRequestHeaders(HttpClient client)
		{
			// Headers are refreshed only when a user agent is set and a segment is active; IsTerm
			// equal to "1" becomes the bool argument.
			if (!string.IsNullOrWhiteSpace(UserAgent) && SegmentsManagerReady())
			{
				_RefreshBaseSource(client, IsTerm == "1");
			}
		}

		private static bool SegmentsManagerReady()
		{
			return Core.BL.Managers.SegmentsManager.ActiveSegment != null;
		}

		static void ResetSource(HttpClient client, bool discardHalfOpenConnections)
		{
			// With false this does nothing; with true it cancels every pending request on that
			// client.
			if (discardHalfOpenConnections)
			{
				client.CancelPendingRequests();
			}
		}

		static void SetDefaultMessageParams(HttpRequestMessage message, Dictionary<string, string> parameters, string login, string password)
		{
			foreach (var parameter in parameters)
			{
				// TryAddWithoutValidation adds each value as given and returns false, adding
				// nothing, for a name that belongs on content rather than request headers.
				message.Headers.TryAddWithoutValidation(parameter.Key, parameter.Value);
			}
			if (!string.IsNullOrEmpty(UserAgent))
			{
				message.Headers.UserAgent.Add(new ProductInfoHeaderValue(new ProductHeaderValue(UserAgent)));
			}
			if (!string.IsNullOrEmpty(login) && !string.IsNullOrEmpty(password))
			{
				// Basic credentials are the UTF-8 bytes of "login:password" in Base64, e.g. "a"
				// and "b" give "YTpi". They are sent only when both parts are non-empty.
				message.Headers.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes(login + ":" + password)));
			}
		}

		/// <summary>
		/// Reads a reply: its body through the response envelope, its X-BC-PA header as the CUD. A
		/// reply that asks for the next server moves the calls on.
		/// </summary>
		async Task<ApiCallCompletedEventArgs> HandleMessage(string url, HttpResponseMessage response, int requestType, bool sources)
		{
			ApiCallCompletedEventArgs args;
			// A failing status returns at once without reading the body, so no envelope is parsed
			// and no server switch or segment event happens.
			if (!response.IsSuccessStatusCode)
			{
				args = ApiCallCompletedEventArgs.New(response.StatusCode);
				args.Url = url;
				return args;
			}
			_SetPrimaryAddress(response);
			string body = await response.Content.ReadAsStringAsync();
			args = await ParseApiResponse(body, url, url, null);
			args.HttpStatus = response.StatusCode;
			// The parser may set Url itself; the request URL is used only when it did not.
			if (args.Url == null)
			{
				args.Url = url;
			}
			// At most one of the two actions is handled. SwitchToNextIp affects later calls, not
			// this reply.
			if (args.ApiAction == APIActionCodes.SwitchToNextIp)
			{
				SwitchToNextCoreServer();
			}
			else if (args.ApiAction == APIActionCodes.ReSelectSegment)
			{
				reSelectSegmentNeededHandler.Invoke(this, EventArgs.Empty);
			}
			return args;
		}

		public class HttpServerCheckResult
		{
			public CommonCoreServer.Availabiltity Result { get; set; }
			public string Reason { get; set; }

			/// <summary>
			/// Gives e.g. "Available OK", or "NotAvailable" followed by an exception message.
			/// </summary>
			public override string ToString()
			{
				return Result + " " + Reason;
			}
		}

		/// <summary>
		/// Asks a server's check address whether it answers.
		/// </summary>
		async Task<HttpServerCheckResult> CheckCanHttpRequest(CoreServer server, CancellationToken token, string login, string password)
		{
			// Starts as NotAvailable, so a non-success status or any exception leaves it that way.
			// Only a success status sets Available, and Reason holds the status code name or the
			// exception message.
			var result = new HttpServerCheckResult { Result = CommonCoreServer.Availabiltity.NotAvailable };
			try
			{
				// A fresh client per check, with no cookies and no redirect following, so a 3xx
				// reply stays unfollowed and counts as not available because it is not a success
				// status.
				using (var client = new HttpClient(CreateHandler(null, false)) { Timeout = TimeSpan.FromMilliseconds(CurrTimeout) })
				using (var message = new HttpRequestMessage(HttpMethod.Get, ResolveServerUrl(BASE_IP_URL, server)))
				{
					SetDefaultMessageParams(message, DefaultRequestParams, login, password);
					// A cancelled token or a timeout throws here and ends in the catch, where the
					// exception message becomes the Reason.
					using (var response = await client.SendAsync(message, token))
					{
						result.Reason = response.StatusCode.ToString();
						if (response.IsSuccessStatusCode)
						{
							result.Result = CommonCoreServer.Availabiltity.Available;
						}
					}
				}
			}
			catch (Exception ex)
			{
				result.Reason = ex.Message;
			}
			return result;
		}

		/// <summary>
		/// One HTTP client for one call, going to the current core server; a call that fails in
		/// transport moves the calls on to the next server.
		/// </summary>
		private class HttpClientWrap : IDisposable
		{
			private readonly CookieContainer _cookies;
			private HttpClient _client;

			public bool AllowAutoRedirect { get; set; } = true;
			public string UserAgent { get; set; }
			public TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(8);

			public HttpClientWrap(CookieContainer cookies)
			{
				_cookies = cookies;
				DefaultRequestHeaders = new Dictionary<string, string>();
			}

			public Dictionary<string, string> DefaultRequestHeaders { get; private set; }

			public Task<HttpResponseMessage> __GetAsync(string url, CancellationToken token)
			{
				// ResolveServerUrl runs when the message is built, so the URL uses whichever
				// server is current at that moment.
				return SendAsync(new HttpRequestMessage(HttpMethod.Get, ResolveServerUrl(url)), token);
			}

			public Task<HttpResponseMessage> __PostAsync(string url, HttpContent content, CancellationToken token)
			{
				return SendAsync(new HttpRequestMessage(HttpMethod.Post, ResolveServerUrl(url)) { Content = content }, token);
			}

			public Task<HttpResponseMessage> SendFormAsync(string url, MultipartFormDataContent content, CancellationToken token)
			{
				return __PostAsync(url, content, token);
			}

			private async Task<HttpResponseMessage> SendAsync(HttpRequestMessage message, CancellationToken token)
			{
				// The client is created on the first send only, so AllowAutoRedirect and Timeout
				// must be set before then; later changes do not reach that client.
				if (_client == null)
				{
					_client = new HttpClient(CreateHandler(_cookies, AllowAutoRedirect)) { Timeout = Timeout };
				}
				foreach (var header in DefaultRequestHeaders)
				{
					// Content-Type is skipped because it is a content header; it has to be set on
					// the HttpContent instead.
					if (header.Key != "Content-Type")
					{
						message.Headers.TryAddWithoutValidation(header.Key, header.Value);
					}
				}
				if (!string.IsNullOrEmpty(UserAgent))
				{
					// Here User-Agent is added as raw text, whereas SetDefaultMessageParams builds
					// it as a product value.
					message.Headers.TryAddWithoutValidation("User-Agent", UserAgent);
				}
				if (!string.IsNullOrEmpty(ClientFamily))
				{
					message.Headers.TryAddWithoutValidation(global::i.a(17199) /* ClientFamily */, ClientFamily);
				}
				if (!string.IsNullOrEmpty(ClientVersion))
				{
					message.Headers.TryAddWithoutValidation(global::i.a(17191) /* client-version */, ClientVersion);
				}
				try
				{
					return await _client.SendAsync(message, token);
				}
				catch (Exception) when (!token.IsCancellationRequested)
				{
					// The filter leaves the server in place when the caller's token was cancelled.
					// Any other failure moves later calls to the next server and rethrows,
					// including HttpClient's own timeout, which surfaces as a cancellation while
					// this token is not cancelled.
					SwitchToNextCoreServer();
					throw;
				}
			}

			public void Dispose()
			{
				// The client is disposed only if a send ever created it.
				_client?.Dispose();
			}
		}

		#endregion
	}

	/// <summary>
	/// Cookies that calls of request type 0 carry; none are kept.
	/// </summary>
	internal static class VersionUpInfo
	{
		public static CookieContainer CustomCookies;
	}

	/// <summary>
	/// The API check address and the names of the client's optional headers.
	/// </summary>
	internal static class InternetApiUrls
	{
		public const string ApiServiceUrl = BaseSource.BASE_URL;
		public const string T3 = "/_server_check";
		public const string ClientHashKey = "X-Client-Hash";
		public const string ClientUserAgentKey = "X-Client-User-Agent";
	}

	/// <summary>
	/// Request types that set how a call waits.
	/// </summary>
	public static class ApiRequestType
	{
		public const int PingTimeout = 1;
	}

	public static class PostDataExtensions
	{
		/// <summary>
		/// The fields as a URL query: name=value pairs joined by &amp;, both escaped.
		/// </summary>
		public static string ToMessage(this List<KeyValuePair<string, string>> fields)
		{
			// Null values become empty, e.g. ("q", "a b") and ("n", null) give "q=a%20b&n=", and
			// an empty list gives "". A null key makes EscapeDataString throw.
			return string.Join("&", fields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value ?? "")));
		}
	}
}
