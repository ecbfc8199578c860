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
using Core.BL.ApplicationProperties;
using Core.BL.Managers;
using Core.BL.SystemIO;
using Core.Common.Classes.Log;
using Java.Net;
using Newtonsoft.Json;
using WebSocket4Net;
using ErrorEventArgs = SuperSocket.ClientEngine.ErrorEventArgs;


namespace Core.DL
{

	public partial class BaseSource
	{
		public async Task StartApiCheck()
		{
#if DEBUG
			Logger.WriteLog(RKLogType.Information, HttpMessagesLogPrefix + "Auto API Url Recognition has been disabled for development purposes!");
			return;
#endif 

			if (CoreWebsocketIPs.IsNullOrEmpty() || CanUseWebSocket && WebSocketManager.SocketType != WebSocketType.Unknown) return;


			await Task.Run(() =>
			{
				bool bRetryWebSocket = false;
				while (bRetryWebSocket || CoreWebsocketIPs.Any(a => a.HttpOnly == false) && CanUseWebSocket == false && CoreWebsocketIPs.Any(part => part.IsNullOrEmpty() == false))
				{
					bool bExecuted = false;

					lock (clientSettingsLock)
					{
						CoreServer server = f(0, CoreWebsocketIPs, ref currentWebsocketServerIndex).With(srv => CoreWebsocketServer.GetFromHostString(out srv, srv.ToString()));

						if (server is CoreWebsocketServer csServer)
						{
							// REST API calls from Framework (HttpMessages)
							CoreWebsocketServer = csServer;
							BaseSourceInitializer();

							CoreWebsocketIPs = new[] { new CoreWebsocketServer { Host = @"www.sportsbook.example" }, new CoreWebsocketServer { Host = @"mirror.sportsbook.example" }, new CoreWebsocketServer { Host = @"203.0.113.6" } };

							bExecuted = true;
							bRetryWebSocket = false;
						}
					}

					if (IsWindows == false && bExecuted && CanUseWebSocket == false)
					{
						bExecuted = InitializeWebSocket(WebSocketType.LiveBets);
						bRetryWebSocket = !bExecuted;
					}

					if (bExecuted)
					{
						Logger.WriteLog(RKLogType.Information, HttpMessagesLogPrefix + "#AutoApiUrlRecognition %{1} was initialized successfully!", (bRetryWebSocket ? "BaseSource" : "WebSocketController"));
					}
				}
			});
		}

		static Task<WebSocketMessageRawDataReceivedEventArgs> GetResult(string message, WebSocketType webSocketType)
		{
			var callback = new WebSocketCallback();
			var task = callback.Task;
			var ea = new WebSocketMessageRawDataReceivedEventArgs() { SocketType = webSocketType, Timestamp = (long)DateTime.UtcNow.TimeOfDay.TotalSeconds, Message = message };

			callback.TrySetResult(ea);
			return task;
		}
	}
}
