// Stand-in for the betting backend: ASP.NET Core on 127.0.0.1. It speaks what the app's DL sources send
// (GET with a query, POST form-urlencoded or multipart under /d/<path>), answers in the envelope
// {"Success":..,"Value":..,"ActionCode":..}. Its state is in memory, loaded from one data file (see State).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Core.DL;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace Server
{
	public sealed partial class BackendServer : IAsyncDisposable
	{
		/// <summary>
		/// The base of every API path, as the app's BaseSource writes it.
		/// </summary>
		private const string ApiPrefix = "/d";

		/// <summary>
		/// The API error of a server that serves nothing for now.
		/// </summary>
		public const long ServiceUnavailable = 566;

		/// <summary>
		/// Formats the app appends to a URL from its hidden string table (language, modify date). Their
		/// text is hidden, so the app sends the keys' digits; they are read here under the same digits,
		/// and dropped.
		/// </summary>
		private static readonly string[] HiddenUrlFragments = { global::i.a(17122), global::i.a(17131), global::i.a(17101), global::i.a(17109) };

		private readonly WebApplication _app;
		private readonly Dictionary<string, Func<ApiRequest, Task<object>>> _routes = new Dictionary<string, Func<ApiRequest, Task<object>>>();

		public State State { get; }

		/// <summary>
		/// The paths of the API calls served, in order.
		/// </summary>
		public ConcurrentQueue<string> Calls { get; } = new ConcurrentQueue<string>();

		public int Port { get; private set; }

		/// <summary>
		/// The address to reach the server at, e.g. "http://127.0.0.1:5000".
		/// </summary>
		public string Address
		{
			get { return "http://127.0.0.1:" + Port; }
		}

		/// <summary>
		/// The port of the TLS listener (certificate standin.crt for 127.0.0.1), which serves the same API
		/// without the "/d" prefix: the helpdesk host, which the app reaches only over https.
		/// </summary>
		public int TlsPort { get; private set; }

		/// <summary>
		/// The helpdesk host as the app's setting names it, e.g. "127.0.0.1:5001".
		/// </summary>
		public string HelpdeskHost
		{
			get { return "127.0.0.1:" + TlsPort; }
		}

		private BackendServer(State state, int port)
		{
			State = state;
			var builder = WebApplication.CreateBuilder();
			builder.Logging.ClearProviders();
			builder.WebHost.UseKestrel(options =>
			{
				options.Listen(IPAddress.Loopback, port);
				options.Listen(IPAddress.Loopback, 0, listen => listen.UseHttps(X509Certificate2.CreateFromPemFile(Path.Combine(AppContext.BaseDirectory, "standin.crt"), Path.Combine(AppContext.BaseDirectory, "standin.key"))));
			});
			_app = builder.Build();
			_app.Run(HandleAsync);
			RegisterRoutes();
		}

		public static async Task<BackendServer> StartAsync(int port, string dataFile)
		{
			var server = new BackendServer(State.Load(dataFile), port);
			await server._app.StartAsync();
			var addresses = server._app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses;
			server.Port = new Uri(addresses.First(a => a.StartsWith("http:", StringComparison.Ordinal))).Port;
			server.TlsPort = new Uri(addresses.First(a => a.StartsWith("https:", StringComparison.Ordinal))).Port;
			return server;
		}

		public Task WaitForShutdownAsync()
		{
			return _app.WaitForShutdownAsync();
		}

		public async ValueTask DisposeAsync()
		{
			await _app.StopAsync();
			await _app.DisposeAsync();
		}

		/// <summary>
		/// Registers a handler under the path of one of the app's request templates (its part before '?').
		/// </summary>
		private void Route(string template, Func<ApiRequest, Task<object>> handler)
		{
			_routes[PathOf(template)] = handler;
		}

		private void Route(string template, Func<ApiRequest, object> handler)
		{
			Route(template, request => Task.FromResult(handler(request)));
		}

		private static string PathOf(string template)
		{
			string path = template;
			if (path.StartsWith(BaseSource.BASE_URL, StringComparison.Ordinal))
			{
				path = path.Substring(BaseSource.BASE_URL.Length);
			}
			int end = path.IndexOfAny(new[] { '?', '&' });
			return end < 0 ? path : path.Substring(0, end);
		}

		private async Task HandleAsync(HttpContext context)
		{
			string target = (context.Request.IsHttps ? ApiPrefix : "") + context.Features.Get<IHttpRequestFeature>().RawTarget;
			if (!target.StartsWith(ApiPrefix + "/", StringComparison.Ordinal))
			{
				context.Response.StatusCode = 404;
				return;
			}
			var request = await ApiRequest.ReadAsync(context, target.Substring(ApiPrefix.Length), HiddenUrlFragments);
			if (request.Path == RawSourcesPath)
			{
				await context.Response.WriteAsync(EncryptedSources());
				return;
			}
			Calls.Enqueue(request.Path);
			if (!_routes.TryGetValue(request.Path, out var handler))
			{
				context.Response.StatusCode = 404;
				return;
			}
			object reply;
			try
			{
				reply = State.Unavailable && request.Path != PathOf(BaseSource.BASE_IP_URL) ? Fail(ServiceUnavailable, "The service is unavailable") : await handler(request);
			}
			catch (ApiException ex)
			{
				reply = Fail(ex.Code, ex.Message, ex.Action);
			}
			context.Response.ContentType = "application/json";
			await context.Response.WriteAsync(JsonConvert.SerializeObject(reply));
		}

		/// <summary>
		/// A successful reply carrying its value.
		/// </summary>
		public static object Ok(object value)
		{
			return new Dictionary<string, object> { { "Success", true }, { "Value", value ?? new Dictionary<string, object>() }, { "ActionCode", 0 } };
		}

		/// <summary>
		/// A failed reply: the error code and its description, with the action the client is to take.
		/// </summary>
		public static object Fail(long code, string description, int action = 0)
		{
			return new Dictionary<string, object>
			{
				{ "Success", false },
				{ "Value", new Dictionary<string, object> { { "ErrorCode", code }, { "Description", description } } },
				{ "ActionCode", action }
			};
		}
	}

	/// <summary>
	/// An API error the handler answers with: the error code, its description and the client's action.
	/// </summary>
	public sealed class ApiException : Exception
	{
		public long Code { get; }
		public int Action { get; }

		public ApiException(long code, string description, int action = 0) : base(description)
		{
			Code = code;
			Action = action;
		}
	}
}
