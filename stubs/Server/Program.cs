// Stand-in for the betting backend: started alone, it serves the app on 127.0.0.1 until stopped.
using System;
using System.IO;
using System.Threading.Tasks;

namespace Server
{
	public static class Program
	{
		/// <summary>
		/// Arguments: --port N (0 or none: a free port) and --data FILE (default: data.json beside the program).
		/// Prints the address it listens on, then the TLS one (the helpdesk host).
		/// </summary>
		public static async Task Main(string[] args)
		{
			int port = 0;
			string data = Path.Combine(AppContext.BaseDirectory, "data.json");
			for (int i = 0; i + 1 < args.Length; i += 2)
			{
				if (args[i] == "--port")
				{
					port = int.Parse(args[i + 1]);
				}
				else if (args[i] == "--data")
				{
					data = args[i + 1];
				}
			}
			await using (var server = await BackendServer.StartAsync(port, data))
			{
				Console.WriteLine(server.Address);
				Console.WriteLine("https://" + server.HelpdeskHost);
				await server.WaitForShutdownAsync();
			}
		}
	}
}
