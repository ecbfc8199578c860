// Part of the backend stand-in: its state, in memory, loaded from its data file.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;

namespace Server
{
	/// <summary>
	/// The server's data: the data file's JSON, changed by the requests, and the sessions opened by log in.
	/// </summary>
	public sealed class State
	{
		public readonly object Lock = new object();

		public JObject Data { get; private set; }

		/// <summary>
		/// Open sessions: token to account login.
		/// </summary>
		public Dictionary<string, string> Sessions { get; } = new Dictionary<string, string>();

		/// <summary>
		/// The time of the last change, in Unix seconds; replies carry it as their modify date.
		/// </summary>
		public long ModifyDate { get; private set; } = DateTimeOffset.UtcNow.ToUnixTimeSeconds();

		/// <summary>
		/// While set, every call but the server check is answered with the service-unavailable error.
		/// </summary>
		public bool Unavailable { get; set; }

		public static State Load(string file)
		{
			return new State { Data = JObject.Parse(File.ReadAllText(file)) };
		}

		public void Changed()
		{
			ModifyDate = Math.Max(ModifyDate + 1, DateTimeOffset.UtcNow.ToUnixTimeSeconds());
		}
	}
}
