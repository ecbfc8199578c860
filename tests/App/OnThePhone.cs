using System;
using System.IO;
using System.Threading.Tasks;
using Device;

namespace Tests.App
{
	/// <summary>
	/// The app started on the device stand-in, pointed at the backend stand-in through the app's server-list
	/// file and helpdesk-host setting, as the README's start command does.
	/// </summary>
	public sealed class OnThePhone : IAsyncDisposable
	{
		private readonly StringWriter _output = new StringWriter();

		public StandIn StandIn { get; private set; }

		public Phone Phone { get; private set; }

		public static async Task<OnThePhone> StartAsync()
		{
			var run = new OnThePhone { StandIn = await StandIn.StartAsync() };
			run.Phone = new Phone(Path.Combine(Path.GetTempPath(), "phone-" + Guid.NewGuid().ToString("N")), run._output);
			run.Phone.UseServer(new Uri(run.StandIn.Server.Address));
			run.Phone.UseHelpdesk(run.StandIn.Server.HelpdeskHost);
			run.Phone.Start();
			return run;
		}

		/// <summary>
		/// Runs the commands and gives what the phone printed meanwhile.
		/// </summary>
		public string Run(params string[] commands)
		{
			int start = _output.GetStringBuilder().Length;
			foreach (var command in commands)
			{
				Phone.Run(command);
			}
			return _output.ToString().Substring(start);
		}

		public async ValueTask DisposeAsync()
		{
			Phone.Stop();
			await StandIn.DisposeAsync();
		}
	}
}
