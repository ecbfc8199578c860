// Part of the backend stand-in: the request layer's own endpoints (server check, sources, server time).
using System;
using System.Collections.Generic;
using Core.DAL;
using Core.DL;
using Newtonsoft.Json;

namespace Server
{
	public sealed partial class BackendServer
	{
		/// <summary>
		/// A source address that answers the encrypted server list as its whole body.
		/// </summary>
		private const string RawSourcesPath = "/sources_raw";

		private void RegisterRoutes()
		{
			Route(BaseSource.BASE_IP_URL, request => Ok(null));
			Route(BaseSource.API_METHOD_GET_SOURCES, request => Ok(new Dictionary<string, object> { { "src", EncryptedSources() } }));
			Route(BaseSource.API_METHOD_GET_SERVER_TIME, request => Ok(new Dictionary<string, object> { { "current_unixtime", DateTimeOffset.UtcNow.ToUnixTimeSeconds() } }));
			Route(BaseSource.API_METHOD_GET_SEGMENTS, request => Ok(new Dictionary<string, object> { { CommonKeys.SEGMENTS, State.Data["segments"] } }));
			RegisterAccountRoutes();
			RegisterBetsRoutes();
			RegisterCartRoutes();
			RegisterLiveRoutes();
			RegisterMoneyRoutes();
			RegisterHelpdeskRoutes();
		}

		/// <summary>
		/// Sign-in, account and settings (Endpoints.Account.cs).
		/// </summary>
		partial void RegisterAccountRoutes();

		/// <summary>
		/// Line, live, scores, statistics and toto (Endpoints.Bets.cs).
		/// </summary>
		partial void RegisterBetsRoutes();

		/// <summary>
		/// Bet slip, checkout, account history, payments, cash desks, notifications and helpdesk (Endpoints.Cart.cs).
		/// </summary>
		partial void RegisterCartRoutes();

		/// <summary>
		/// Live scores (Endpoints.Live.cs).
		/// </summary>
		partial void RegisterLiveRoutes();

		/// <summary>
		/// Deposits (Endpoints.Money.cs).
		/// </summary>
		partial void RegisterMoneyRoutes();

		/// <summary>
		/// The helpdesk's offline message and chat history by mail (Endpoints.Helpdesk.cs).
		/// </summary>
		partial void RegisterHelpdeskRoutes();

		/// <summary>
		/// The server lists the app takes from this server: itself as the core server and the web socket
		/// server, and its raw sources address; encrypted with the app's config cipher.
		/// </summary>
		private string EncryptedSources()
		{
			var self = new Dictionary<string, object> { { "I", "127.0.0.1" }, { "P", (long)Port }, { "S", "http" } };
			var sources = new Dictionary<string, object>
			{
				{ "dgp", new[] { self } },
				{ "ws0", new[] { new Dictionary<string, object> { { "I", "127.0.0.1" }, { "P", (long)Port }, { "S", "ws" } } } },
				{ "src", new[] { new Dictionary<string, object> { { "addr", Address + "/d" + RawSourcesPath } } } }
			};
			return BaseSource.configCihper.Encrypt(JsonConvert.SerializeObject(sources));
		}
	}
}
