using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using Core.BL;
using Core.BL.Managers;
using Newtonsoft.Json;
using WebSocket4Net;
using ErrorEventArgs = SuperSocket.ClientEngine.ErrorEventArgs;


namespace Core.DL
{

	public partial class BaseSource
	{
		#region private-static-methods
		static void _OverrideAuthorizationHeader(HttpClient client)
		{
			lock (clientSettingsLock)
			{
				string username = null;
				string password = null;

				if (string.IsNullOrEmpty(username) == false && string.IsNullOrEmpty(password) == false)
				{
					string authToken = Convert.ToBase64String(Encoding.ASCII.GetBytes("<api-username>:<api-password>"));
					client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", authToken);
				}
			}
		}

		public static string IsTerm
		{
			get { return term; }
			set { term = value; }
		}

		/// <summary>
		/// Reapplies the timeout and the identifying default headers. Holding clientSettingsLock
		/// keeps each Remove/Add pair from interleaving with another refresh.
		/// </summary>
		static void _RefreshBaseSource(HttpClient client, bool isTerm)
		{
			lock (clientSettingsLock)
			{
				// The timeout is 25 seconds when isTerm is true and 8 seconds otherwise.
				client.Timeout = new TimeSpan(0, 0, isTerm ? 25 : 8);

				Console.WriteLine(global::i.a(17182) /* Timeout sec.  */ + client.Timeout.TotalSeconds.ToString());

				// Each header is cleared or removed before it is added, because
				// DefaultRequestHeaders.Add appends. Repeated refreshes would otherwise pile up
				// duplicate values.
				client.DefaultRequestHeaders.UserAgent.Clear();
				client.DefaultRequestHeaders.UserAgent.Add(new ProductInfoHeaderValue(new ProductHeaderValue(UserAgent)));

				client.DefaultRequestHeaders.Remove(global::i.a(17199) /* ClientFamily */);
				client.DefaultRequestHeaders.Add(global::i.a(17199) /* ClientFamily */, ClientFamily);

				client.DefaultRequestHeaders.Remove(global::i.a(17191) /* client-version */);
				client.DefaultRequestHeaders.Add(global::i.a(17191) /* client-version */, ClientVersion);

				_UpdateUserPrefsSegmentRequestHeaders(apiClient);
			}
		}

		/// <summary>
		/// Replaces any earlier value, so only the active segment's current id is sent.
		/// </summary>
		static void _UpdateUserPrefsSegmentRequestHeaders(HttpClient client)
		{
			lock (clientSettingsLock)
			{
				client.DefaultRequestHeaders.Remove(global::i.a(17168) /* fromSegment */);
				client.DefaultRequestHeaders.Add(global::i.a(17168) /* fromSegment */, SegmentsManager.ActiveSegment.Id.ToString());
			}
		}

		/// <summary>
		/// These headers go on the single message, not on the client defaults, so they never carry
		/// over to other requests. eventID is always added; the other two are added only when
		/// non-null.
		/// </summary>
		static void _AddOrUpdateHttpHeaders(HttpRequestMessage message, string eventID, string Iot = null, string locationInfo = null)
		{
			message.Headers.Add(global::i.a(17163) /* eventID */, eventID);

			if (Iot != null)
			{
				message.Headers.Add(global::i.a(17152) /* IOT */, Iot);
			}

			if (locationInfo != null)
			{
				message.Headers.Add(global::i.a(17151) /* LOCATIONINFO */, locationInfo);
			}
		}

		/// <summary>
		/// Once cud holds a value, later responses leave it unchanged.
		/// </summary>
		void _SetPrimaryAddress(HttpResponseMessage response)
		{
			if (!string.IsNullOrWhiteSpace(cud)) return;

			if (response.Headers.TryGetValues(global::i.a(17147) /* X-BC-PA */, out var cookieValues))
			{
				// cud is not rechecked inside the loop, so every matching value in one response is
				// stored and raised, and the last one is kept.
				foreach (var cookieValue in cookieValues)
				{
					if (!cookieValue.StartsWith(global::i.a(17132))) continue;

					// Keeps only the text before the first ';'. For example, "k=v; path=/" becomes
					// "k=v".
					cud = cookieValue.Split(new[] { ';' }).First();

					cudValueReceivedHandler.Invoke(this, new CudEventArgs(cud));
				}
			}
		}

		// Methods
		public string GetLangUrlParam(string sLangIso3, bool IsFirst = false)
		{
			// An id of 0 or less yields an empty string, so callers can append the result without
			// checking it. IsFirst chooses between the two format strings.
			int id = LanguageMapper.GetLanguageId(sLangIso3);

			return (id > 0) ? string.Format(IsFirst ? global::i.a(17122) : global::i.a(17131), id) : "";
		}

		public string GetModifyDateParam(long ModifyDate, bool IsFirst = false)
		{
			// A ModifyDate of 0 means no date, and the result is an empty string.
			return ModifyDate != 0 ? string.Format(IsFirst ? global::i.a(17101) : global::i.a(17109), ModifyDate) : "";
		}

		// WebSockets
		public static WebSocketType GetSocketType(object sender)
		{
			// The sender is matched to an instance by reference. It stays Unknown when no instance
			// matches.
			var type = WebSocketType.Unknown;
			if (sender == LiveBetsWebSocketInstance)
			{
				type = WebSocketType.LiveBets;
			}
			else if (type == 0 && sender == LineBetsWebSocketInstance)
			{
				type = WebSocketType.LineBets;
			}
			else if (type == 0 && sender == LiveScoresWebSocketInstance)
			{
				type = WebSocketType.LiveScores;
			}
			return type;
		}

		public static bool IsLineBetsWsActive
		{
			get
			{
				// Counts as active only while the socket is open; the result then follows the
				// reconnect timer's Enabled flag.
				if (LineBetsWebSocketInstance != null && LineBetsWebSocketInstance.State == WebSocketState.Open)
				{
					return liveBetsReconnectTimer.Enabled;
				}
				return false;
			}
		}

		public static bool IsLiveBetsWsActive
		{
			get
			{
				if (LiveBetsWebSocketInstance != null && LiveBetsWebSocketInstance.State == WebSocketState.Open)
				{
					return liveBetsReconnectTimer.Enabled;
				}
				return false;
			}
		}

		public static bool IsLiveScoresWsActive
		{
			get
			{
				if (LiveScoresWebSocketInstance != null && LiveScoresWebSocketInstance.State == WebSocketState.Open)
				{
					return liveScoresReconnectTimer.Enabled;
				}
				return false;
			}
		}

		public static WebSocket GetWebSocketByType(WebSocketType SocketType)
		{
			// Returns null when websockets are disabled or the type is not one of the three cases.
			if (CanUseWebSocket == false) return null;

			switch (SocketType)
			{
				case WebSocketType.LiveBets:
					return LiveBetsWebSocketInstance;
				case WebSocketType.LineBets:
					return LineBetsWebSocketInstance;
				case WebSocketType.LiveScores:
					return LiveScoresWebSocketInstance;
				default:
					return null;
			}
		}

		static string _GetWebSocketUrl(WebSocketType socketType, long[] eventIds, long[] sportIds)
		{
			// An unknown socket type gets an empty path.
			string path = webSocketPaths.ContainsKey(socketType) ? webSocketPaths[socketType] : "";

			lock (websocketServerLock)
			{
				// The first call resets the reconnect count and picks a server cyclically. Later
				// calls reuse that server until it is cleared.
				if (currentWebsocketServer == null)
				{
					websocketReconnectCount = 0;
					currentWebsocketServer = (CoreWebsocketServer)CyclicSourceSelector(websocketReconnectCount, CoreWebsocketIPs, ref currentWebsocketServerIndex);
				}
			}

			// Falls back to the server's DefaultScheme when Scheme is empty.
			string url = string.Format(global::i.a(17093), string.IsNullOrEmpty(currentWebsocketServer.Scheme) ? currentWebsocketServer.DefaultScheme : currentWebsocketServer.Scheme, currentWebsocketServer.ToString(), path);

			int languageId = LanguageMapper.GetLanguageId(LanguageMapper.CurrentLanguage);
			// A language id of 0 adds no language parameter.
			if (languageId != 0)
			{
				url = url + global::i.a(21776) + languageId.ToString();
			}

			// eventIds takes precedence, and sportIds is ignored when both are given. An empty
			// array still appends the key with no ids after it.
			if (eventIds != null)
			{
				url = url + global::i.a(17079) + string.Join(global::i.a(21776), eventIds);
			}
			else if (sportIds != null)
			{
				url = url + global::i.a(17071) + string.Join(global::i.a(21776), sportIds);
			}

			return url;
		}

		public static bool InitializeWebSocket(WebSocketType SocketType, long[] EventIds = null, long[] SportIds = null)
		{
			// Returns false without trying to connect when websockets are disabled.
			if (CanUseWebSocket == false) return false;

			return _initializeWebSocket(SocketType, EventIds, SportIds);
		}
		#endregion

		#region EventHandlers

		static async void _CudReceivedHandler(object s, EventArgs e)
		{
		}

		static void _WebSocketOpenedHandler(object sender, EventArgs args)
		{
			WebSocketType e = WebSocketType.Unknown;

			// A successful open resets the reconnect count shared by all socket types.
			websocketReconnectCount = 0;

			if (sender == LiveBetsWebSocketInstance)
			{
				e = WebSocketType.LiveBets;
				// Stopping and then starting restarts the timer's interval from this moment.
				liveBetsReconnectTimer.Stop();
				liveBetsReconnectTimer.Start();
			}
			else if (sender == LiveScoresWebSocketInstance)
			{
				e = WebSocketType.LiveScores;
				liveScoresReconnectTimer.Stop();
				liveScoresReconnectTimer.Start();
			}
			else if (sender == LineBetsWebSocketInstance)
			{
				e = WebSocketType.LineBets;
			}

			if (e != WebSocketType.Unknown)
			{
				// Only types already present in WsReconnectionSeconds are reset to 5; missing
				// types are not added.
				if (WsReconnectionSeconds.ContainsKey(e))
				{
					WsReconnectionSeconds[e] = 5;
				}
			}

			// Raised for every sender, including one that maps to Unknown.
			webSocketConnectionSetHandler.Invoke(sender, e);
		}
		#endregion
	}
}
