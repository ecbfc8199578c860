using System;

namespace Core
{
	/// <summary>
	/// The log the app and the Core write to: one line a message on the standard error stream.
	/// </summary>
	public static class Logging
	{
		public static void Log(string message, params object[] args)
		{
			Write("I", message, args);
		}

		public static void Warning(string message, params object[] args)
		{
			Write("W", message, args);
		}

		public static void Error(string message, params object[] args)
		{
			Write("E", message, args);
		}

		private static void Write(string level, string message, object[] args)
		{
			if (args != null && args.Length > 0)
			{
				try
				{
					message = string.Format(message, args);
				}
				catch (FormatException)
				{
					message = message + " " + string.Join(" ", args);
				}
			}
			Console.Error.WriteLine("{0:HH:mm:ss.fff} {1} {2}", DateTime.Now, level, message);
		}
	}
}
