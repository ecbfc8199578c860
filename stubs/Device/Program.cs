// Stand-in for the phone (see Phone): started with the server to point the app at, it reads commands from
// standard input, one a line.
using System;
using System.IO;

namespace Device
{
	public static class Program
	{
		/// <summary>
		/// Arguments: --server URL (the core server the app is pointed at, e.g. http://127.0.0.1:5000), --helpdesk HOST:PORT
		/// (the helpdesk host the app's setting names) and --data DIR
		/// (the phone's storage; default: a new folder under the temporary folder).
		/// </summary>
		public static int Main(string[] args)
		{
			string server = null;
			string helpdesk = null;
			string data = Path.Combine(Path.GetTempPath(), "device-" + Environment.ProcessId);
			for (int i = 0; i + 1 < args.Length; i += 2)
			{
				if (args[i] == "--server")
				{
					server = args[i + 1];
				}
				else if (args[i] == "--helpdesk")
				{
					helpdesk = args[i + 1];
				}
				else if (args[i] == "--data")
				{
					data = args[i + 1];
				}
			}
			var phone = new Phone(data, Console.Out);
			if (server != null)
			{
				phone.UseServer(new Uri(server));
			}
			if (helpdesk != null)
			{
				phone.UseHelpdesk(helpdesk);
			}
			phone.Start();
			string line;
			while ((line = Console.ReadLine()) != null && phone.Run(line))
			{
			}
			return 0;
		}
	}
}
