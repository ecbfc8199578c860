/*
 * Describes a server endpoint by host, optional port and scheme, weight and priority, and converts
 * it to and from a short-keyed JSON dictionary. The base type supplies port 443 and https as
 * defaults; CoreServer keeps them and CoreWebsocketServer changes them to 81 and http, which feeds
 * ToString, Id and BaseUrl. Each subclass's FromJSON parses through the base method and then
 * copies the result into its own type, so the defaults follow the type that was asked for.
 */
using System;
using System.Collections.Generic;
using System.Net;

using Core.DAL;

using fastJSON;

namespace Core.DL
{
	public class CommonCoreServer : ICloneable
	{
		public string Ip;
		/// <summary>
		/// Null means no port was given: ToString then uses DefaultPort and ToJSON leaves out the P
		/// key.
		/// </summary>
		public long? Port;
		public long Priority;
		public long Weight;
		public string Scheme;

		public virtual long DefaultPort { get { return 443; } }
		public virtual string DefaultScheme { get { return "https"; } }

		public enum Availabiltity
		{
			Available,
			NotAvailable
		}

		/// <summary>
		/// The endpoint: host and port.
		/// </summary>
		public string Id { get { return ToString(); } }

		/// <summary>
		/// Scheme, host and port, e.g. "https://host:443".
		/// </summary>
		public string BaseUrl { get { return (string.IsNullOrEmpty(Scheme) ? DefaultScheme : Scheme) + "://" + ToString(); } }

		/// <summary>
		/// Integer division puts priorities into bands of 100, so 200 to 299 all give group 2 and
		/// 99 gives group 0.
		/// </summary>
		public long Group { get { return Priority / 100; } }

		public CommonCoreServer(CommonCoreServer server)
		{
			Ip = server.Ip;
			Port = server.Port;
			Scheme = server.Scheme;
			Weight = server.Weight;
			Priority = server.Priority;
		}

		public CommonCoreServer(string ip, string scheme = null, long? port = null, long weight = 1, long priority = 0)
		{
			Ip = ip;
			Port = port;
			Scheme = scheme;
			Weight = weight;
			Priority = priority;
		}

		/// <summary>
		/// Compares the five stored fields but not the runtime type, so a CoreServer and a
		/// CoreWebsocketServer with the same values are equal. A null Port and an explicit 443 are
		/// unequal even though ToString gives the same text.
		/// </summary>
		public override bool Equals(object obj)
		{
			return
				(obj as CommonCoreServer != null)
				&& ((obj as CommonCoreServer).Ip == Ip)
				&& ((obj as CommonCoreServer).Port == Port)
				&& ((obj as CommonCoreServer).Scheme == Scheme)
				&& ((obj as CommonCoreServer).Weight == Weight)
				&& ((obj as CommonCoreServer).Priority == Priority)
			;
		}

		/// <summary>
		/// Keys I, W and R are always written. P and S appear only when Port is set and Scheme is
		/// non-empty, and FromJSON reads their absence back as null.
		/// </summary>
		public string ToJSON()
		{
			Dictionary<string, object> XServer = new Dictionary<string, object>();
			XServer.Add("I", Ip);
			XServer.Add("W", Weight);
			XServer.Add("R", Priority);
			if (Port != null) XServer.Add("P", Port.Value);
			if (!string.IsNullOrEmpty(Scheme)) XServer.Add("S", Scheme);
			return JSON.ToJSON(XServer);
		}

		public override string ToString()
		{
			if (Port != null)
				return string.Format("{0}:{1}", Ip, Port.Value);
			return string.Format("{0}:{1}", Ip, DefaultPort);
		}

		/// <summary>
		/// This keeps the runtime type. The subclasses hide it with new, and a call through a
		/// CommonCoreServer or ICloneable reference returns a copy of the same subtype.
		/// </summary>
		public object Clone()
		{
			return MemberwiseClone();
		}

		/// <summary>
		/// Absent W and R both default to 1, so a server parsed without R gets priority 1, not the
		/// constructor's 0.
		/// </summary>
		public static CommonCoreServer FromJSON(object jsonObject)
		{
			string Host;
			long Weight, Priority;
			long? Port;
			string Scheme;
			CommonCoreServer Result = null;

			BaseParser.CheckAttribute(jsonObject, // key
				"I", // key
				typeof(string), //valueType
				System.Reflection.MethodBase.GetCurrentMethod().Name // errorHandler
			);
			Host = Convert.ToString((jsonObject as Dictionary<string, object>)["I"]);

			if (BaseParser.HasOptionalAttribute(jsonObject, "P", typeof(long), System.Reflection.MethodBase.GetCurrentMethod().Name))
				Port = new long?((long)(jsonObject as Dictionary<string, object>)["P"]);
			else
				Port = null;

			if (BaseParser.HasOptionalAttribute(jsonObject, "S", typeof(string), System.Reflection.MethodBase.GetCurrentMethod().Name))
				Scheme = Convert.ToString((jsonObject as Dictionary<string, object>)["S"]);
			else
				Scheme = null;

			if (BaseParser.HasOptionalAttribute(jsonObject, "W", typeof(long), System.Reflection.MethodBase.GetCurrentMethod().Name))
				Weight = (long)(jsonObject as Dictionary<string, object>)["W"];
			else
				Weight = 1;

			if (BaseParser.HasOptionalAttribute(jsonObject, "R", typeof(long), System.Reflection.MethodBase.GetCurrentMethod().Name))
				Priority = (long)(jsonObject as Dictionary<string, object>)["R"];
			else
				Priority = 1;

			// Only IPv4 addresses and DNS names are accepted. An IPv6 literal or an empty host
			// leaves Result null, and that null is returned.
			if ((System.Uri.CheckHostName(Host) == UriHostNameType.IPv4)
				|| (System.Uri.CheckHostName(Host) == UriHostNameType.Dns)
			)
				Result = new CommonCoreServer(Host, Scheme, Port, Weight, Priority);

			return Result;
		}
	}

	public class CoreServer : CommonCoreServer
	{
		public override long DefaultPort { get { return 443; } }
		public override string DefaultScheme { get { return "https"; } }

		public CoreServer(CommonCoreServer server) : base(server)
		{
		}

		public CoreServer(string ip, string scheme = null, long? port = null, long weight = 1, long priority = 0) : base(ip, scheme, port, weight, priority)
		{
		}

		/// <summary>
		/// Hides the base method. A null from the base parse passes through; otherwise the copy
		/// constructor gives the result this type's port and scheme defaults.
		/// </summary>
		public new static CoreServer FromJSON(object jsonObject)
		{
			CommonCoreServer Object;

			Object = CommonCoreServer.FromJSON(jsonObject);
			if (Object != null)
				return new CoreServer(Object);
			return null;
		}

		/// <summary>
		/// Hides the base Clone and builds a new instance from the same five field values.
		/// </summary>
		public new object Clone()
		{
			return new CoreServer(Ip, Scheme, Port, Weight, Priority);
		}
	}

	public class CoreWebsocketServer : CommonCoreServer
	{
		public override long DefaultPort { get { return 81; } }
		public override string DefaultScheme { get { return "http"; } }

		public CoreWebsocketServer(CommonCoreServer server) : base(server)
		{
		}

		public CoreWebsocketServer(string ip, string scheme = null, long? port = null, long weight = 1, long priority = 0) : base(ip, scheme, port, weight, priority)
		{
		}

		/// <summary>
		/// Same as CoreServer.FromJSON, but the copy gets port 81 and http as its defaults.
		/// </summary>
		public new static CoreWebsocketServer FromJSON(object jsonObject)
		{
			CommonCoreServer Object;

			Object = CommonCoreServer.FromJSON(jsonObject);
			if (Object != null)
				return new CoreWebsocketServer(Object);
			return null;
		}

		public new object Clone()
		{
			return new CoreWebsocketServer(Ip, Scheme, Port, Weight, Priority);
		}
	}
}
