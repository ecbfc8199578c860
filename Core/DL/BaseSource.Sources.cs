/*
 * Maintains the lists of core servers, websocket servers and source addresses, and builds the
 * shared HTTP client that talks to them. Encrypted text passes through SetCryptedSources,
 * ParseCryptedSources and ParseSources into UpdateSources. UpdateSources merges each non-empty
 * list into the current one and can raise the sync event. CyclicSourceSelector hands out servers
 * round-robin through a caller-held index under serverIndexLock. ParseGetSourcesCompleted pulls a
 * payload string from an API reply, and ResetProxy rebuilds the handler and client under
 * clientSettingsLock.
 */
using System;
using System.Net.Http;
using Core.BL;
using System.Collections.Generic;
using Core.DAL;
using fastJSON;
using System.Linq;
using Core;
using System.Net;
using Core.Utils;

namespace Core.DL
{
	/// <summary>
	/// Base source.
	/// </summary>
	public partial class BaseSource
	{
        /// <summary>
        /// Gets core server ip
		/// </summary>
		/// <param name="DgpIdleServersDiscoverySecs">Dgp idle servers discovery secs.</param>
		/// <param name="response">Response.</param>
		/// <returns></returns>
		static CommonCoreServer CyclicSourceSelector(int DgpIdleServersDiscoverySecs, IEnumerable<CommonCoreServer> response, ref int LastIpIndex)
		{
			// Locks the list first and then serverIndexLock, so any other path that takes both locks has to
			// take them in the same order to avoid a deadlock.
			lock (response)
			{
				lock (serverIndexLock)
				{
					// When DgpIdleServersDiscoverySecs is zero or negative the index is not
					// advanced, so the same server is returned again.
					int cyclicItemIndex = LastIpIndex;

					if (DgpIdleServersDiscoverySecs > 0)
					{
						// Wraps around the list: with 3 servers an index of 2 becomes 0. Count()
						// enumerates the sequence each time it is called.
						LastIpIndex = (LastIpIndex + 1) % response.Count();
						cyclicItemIndex = LastIpIndex;
					}
					// Covers a stored index that no longer fits, for example index 4 with 3
					// servers and no advance. The index is reset to 0 and null is returned, so the
					// next call starts from the first server.
					if (cyclicItemIndex < response.Count())
					{
						return response.ElementAt(cyclicItemIndex);
					}
					else
					{
						LastIpIndex = 0;
						return null;
					}
				}
			}
		}

		#region ParseGetSourcesCompleted

		/// <summary>
		/// Parses the get sources completed.
		/// </summary>
		/// <returns>The get sources completed.</returns>
		/// <param name="args">Args.</param>
		public GetSourcesCompletedEventArgs ParseGetSourcesCompleted(ApiCallCompletedEventArgs args)
		{
			if (args == null)
				return null;
			string Payload = null;
			// When the call already failed, its error is passed through with a null payload.
			if (args.Error == null)
			{
				try
				{
					string src = "s";
					BaseParser.CheckAttribute(args.Reply, "src", typeof(string), src);
					Payload = Convert.ToString(args.Reply["src"]);
				}
				catch (Exception ex)
				{
					// Any failure while validating or reading "src" is logged and replaces
					// args.Error with a Parse error of code 2. The same args object is changed, so
					// the caller sees the new error.
					Logging.Error(ex.Message);
					args.Error = new CallError(CallError.ErrorTypes.Parse, 2, args.Url, ex.Message);
					Payload = null;
				}
			}
			return new GetSourcesCompletedEventArgs(Payload, args.Error);
		}

		#endregion

		#region UpdateSources

		/// <summary>
		/// Updates the sources.
		/// </summary>
		/// <param name="Sources">Sources.</param>
		/// <param name="triggerEventOnChanges">If set to <c>true</c> trigger event on changes.</param>
		public bool UpdateSources(Tuple<List<CoreServer>, List<CoreWebsocketServer>, List<string>> Sources, bool triggerEventOnChanges = false)
		{
			bool coreServerChanged = false;
			bool coreWebsocketsServerChanged = false;
			bool coreSourcesChanged = false;
			if (Sources != null)
			{

				// An empty incoming list leaves the current list as it is, so a reply can never
				// clear the servers.
				if (Sources.Item1.Count > 0)
				{
					// Counts a change when a BaseUrl exists on one side only, or when the lengths
					// differ. Current {A} against new {A,A} is a change; {A,B} against {B,A} is
					// not.
					coreServerChanged =
						CoreIPs.Count(a => !Sources.Item1.Any(b => a.BaseUrl != null && a.BaseUrl.Equals(b.BaseUrl))) +
						Sources.Item1.Count(a => !CoreIPs.Any(b => a.BaseUrl != null && a.BaseUrl.Equals(b.BaseUrl))) > 0 ||
						Sources.Item1.Count != CoreIPs.Count();

					// Merges through TrimDistinct instead of replacing, so current servers whose
					// Id is absent from the new list are kept.
					if (coreServerChanged)
						CoreIPs = this.TrimDistinct(CoreIPs, Sources.Item1);
				}

				if (Sources.Item2.Count > 0)
				{
					coreWebsocketsServerChanged =
						CoreWebsocketIPs.Count(a => !Sources.Item2.Any(b => a.BaseUrl != null && a.BaseUrl.Equals(b.BaseUrl))) +
						Sources.Item2.Count(a => !CoreWebsocketIPs.Any(b => a.BaseUrl != null && a.BaseUrl.Equals(b.BaseUrl))) > 0 ||
						Sources.Item2.Count != CoreWebsocketIPs.Count();

					if (coreWebsocketsServerChanged)
						CoreWebsocketIPs = this.TrimDistinct(CoreWebsocketIPs, Sources.Item2);
				}

				if (Sources.Item3.Count > 0)
				{
					// Uses the same test on plain strings, but a changed source list replaces the
					// old one outright.
					if (CoreSources.Count(a =>
						!Sources.Item3.Any(b => a != null && a.Equals(b))) +
						Sources.Item3.Count(a => !CoreSources.Any(b => a != null && a.Equals(b))) > 0 ||
						Sources.Item3.Count != CoreSources.Count())
					{
						CoreSources = Sources.Item3.ToArray();
						coreSourcesChanged = true;
					}
				}

				bool result = (coreServerChanged || coreWebsocketsServerChanged || coreSourcesChanged);
				// The event is raised with a null sender and null args, and only when asked for
				// and something changed.
				if (triggerEventOnChanges && result)
					sourcesSynchronizedHandler.Invoke(null, null);
				return result;
			}

			return false;
		}


		/// <summary>
		/// Returns the trg items grouped by Id in first-seen order, then the src items whose Id is
		/// not in trg. For src Ids [1,2] and trg Ids [3,1,3] the result is trg 3, trg 3, trg 1, src
		/// 2.
		/// </summary>
		T[] TrimDistinct<T>(T[] src, IEnumerable<T> trg) where T : CommonCoreServer
		{
			var srcIds = src.Select(a => a.Id).Distinct();
			var trgIds = trg.Select(a => a.Id).Distinct();
			List<T> result = new List<T>();
			foreach (var item in trgIds)
				result.AddRange(trg.Where(a => item == a.Id));
			foreach (var item in srcIds)
				if (!trgIds.Contains(item))
					result.AddRange(src.Where(a => item == a.Id));
			return result.ToArray();
		}

		#endregion

		/// <summary>
		/// Sets the crypted sources.
		/// </summary>
		/// <returns><c>true</c>, if crypted sources was set, <c>false</c> otherwise.</returns>
		/// <param name="crypted">Crypted.</param>
		public static bool SetCryptedSources(string crypted)
		{
			// A parse failure gives null, which UpdateSources turns into false with no event.
			Tuple<List<CoreServer>, List<CoreWebsocketServer>, List<string>> cryptedSources = ParseCryptedSources(crypted);
			return _me.UpdateSources(cryptedSources, true);
		}

		/// <summary>
		/// Parses the crypted sources.
		/// </summary>
		/// <returns>The crypted sources.</returns>
		/// <param name="crypted">Crypted.</param>
		public static Tuple<List<CoreServer>, List<CoreWebsocketServer>, List<string>> ParseCryptedSources(string crypted)
		{
			string decrypted = configCihper.Decrypt(crypted);
			return ParseSources(decrypted);
		}

		/// <summary>
		/// Parses the sources.
		/// </summary>
		/// <returns>The sources.</returns>
		/// <param name="json">Json.</param>
		private static Tuple<List<CoreServer>, List<CoreWebsocketServer>, List<string>> ParseSources(string json)
		{
			List<CoreServer> result1 = new List<CoreServer>();
			List<CoreWebsocketServer> result2 = new List<CoreWebsocketServer>();
			List<string> result3 = new List<string>();
			try
			{
				// Any exception in this block makes the whole parse return null. The only
				// exception is websocket entries, which are caught one by one.
				Dictionary<string, object> source = JSON.Parse(json) as Dictionary<string, object>;
				string src = "dgp";
				BaseParser.CheckAttribute(source, src, typeof(List<object>), "s");
				foreach (var d in (source[src] as List<object>))
				{
					// Entries that FromJSON turns into null are skipped.
					CoreServer coreServer = CoreServer.FromJSON(d);
					if (coreServer != null)
						result1.Add(coreServer);
				}

				// The websocket list is optional. A bad entry is written to the console and
				// skipped.
				if (BaseParser.HasOptionalAttribute(source, "ws0", typeof(List<object>), "s"))
				{
					// read core websocket servers
					foreach (var d in (source["ws0"] as List<object>))
					{
						try
						{
							CoreWebsocketServer coreServer = CoreWebsocketServer.FromJSON(d);
							if (coreServer != null)
								result2.Add(coreServer);
						}
						catch (Exception ex)
						{
							System.Console.WriteLine(ex.Message);
						}
					}
				}
				// read updated sources addresses
				src = "src";
				BaseParser.CheckAttribute(source, src, typeof(List<object>), "s");
				foreach (var d in (source[src] as List<object>))
				{
					src = "addr";
					BaseParser.CheckAttribute(d, src, typeof(string), "s");
					var l1 = Convert.ToString((d as Dictionary<string, object>)[src]);
					Uri uri;
					if (
						Uri.TryCreate(l1, UriKind.Absolute, out uri) &&
						(
						(uri.Scheme == Uri.UriSchemeHttp) ||
						uri.Scheme == Uri.UriSchemeHttps
						)
					)
					{
						l1 = l1.TrimEnd(new char[] { '/' });
						result3.Add(l1);
					}
				}
			}
			catch (Exception)
			{
				return null;
			}
			return new Tuple<List<CoreServer>, List<CoreWebsocketServer>, List<string>>(result1, result2, result3);
		}

		/// <summary>
		/// Resets the proxy.
		/// </summary>
		/// <param name="proxy">Proxy.</param>
		static void ResetProxy(IWebProxy proxy, bool discardHalfOpenConnections = false)
		{
			// The handler and client are swapped together under clientSettingsLock so other threads never pair a
			// new handler with an old client.
			lock (clientSettingsLock)
			{
				// Cookies are off, and the proxy is used only when one is given.
				apiClientHandler = new HttpClientHandler
				{
					Proxy = proxy,
					UseProxy = proxy != null,
					UseCookies = false
				};

				if (apiClientHandler.SupportsAutomaticDecompression)
					apiClientHandler.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;

				apiClient = new HttpClient(apiClientHandler);

				// Headers are applied to the new client before ResetSource receives it with the
				// discard flag.
				GetRequestHeaders(apiClient);
				ResetSource(apiClient, discardHalfOpenConnections);
			}
		}
	}
}
