using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Core.DL;
using Server;

namespace Tests
{
	/// <summary>
	/// The backend stand-in for the tests: started in-process on a free loopback port, from its own data
	/// file, with the app's server list pointed at it. One at a time, since the request layer is static.
	/// </summary>
	public sealed class StandIn : IAsyncDisposable
	{
		private static readonly SemaphoreSlim OneAtATime = new SemaphoreSlim(1, 1);

		public BackendServer Server { get; private set; }

		public static async Task<StandIn> StartAsync()
		{
			await OneAtATime.WaitAsync();
			var standIn = new StandIn();
			standIn.Server = await BackendServer.StartAsync(0, Path.Combine(AppContext.BaseDirectory, "data.json"));
			BaseSource.CoreIPs = new[] { new CoreServer("127.0.0.1", "http", standIn.Server.Port) };
			return standIn;
		}

		public async ValueTask DisposeAsync()
		{
			await Server.DisposeAsync();
			OneAtATime.Release();
		}
	}
}
