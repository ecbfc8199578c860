/*
 * Sets up the static source configuration and the helpers around it. At startup it decrypts, in
 * place, every public static field whose name starts with "Src", then builds the core IP, server
 * and websocket server lists from decrypted constants. Event-args classes carry live update
 * messages and the results of a sources request; the results are decrypted and parsed as soon as
 * they are constructed. Timer handlers reconnect the live websockets by rotating through the
 * websocket servers. Small helper classes supply sort keys and filter predicates for server lists
 * by priority, weight, group and membership.
 */
using Core.BL;
using Core.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using WebSocket4Net;

#pragma warning disable CA2227

#nullable enable

namespace Core.DL {
    public partial class BaseSource {
        /// <summary>
        /// Each call decrypts the fields' current values, so this expects them to still hold
        /// ciphertext when it runs.
        /// </summary>
        private static void InitializeSources() {
            FieldInfo[] fields =
                typeof(BaseSource).GetFields(BindingFlags.Static | BindingFlags.Public);
            // The prefix match is case-sensitive, so a field named "src..." is skipped.
            FieldInfo[] srcs =
                fields.Where(c => c.Name.StartsWith("Src", false, CultureInfo.InvariantCulture)).ToArray();
            foreach (FieldInfo s in srcs) {
                // A field holding null throws a NullReferenceException here; the ! operator only
                // silences the compiler warning.
                string val = s.GetValue(null)!.ToString()!;
                string decryption = configCihper.Decrypt(val);
                s.SetValue(null, decryption);
            }

            // These lists are replaced with new instances, not appended to.
            CoreIPAddresses = new List<string> {
                configCihper.Decrypt("xlpk66vRAWqHgxvCu7S9wAVDJu1Bq5YzZHcEkszGAsnDbXZFdtsZBBc=")
            };

#pragma warning disable IDE0028, GCS0035, GCS3023, CA1810
            CoreServers = new List<CoreServer> {
                new CoreServer(configCihper.Decrypt("t8jzwEFw2R13vymi+Os="), null, null, 1, 0)
            };

            CoreWebsocketIPAddresses = new List<CoreWebsocketServer> {
                new CoreWebsocketServer(configCihper.Decrypt("WCsgy1XW50T8uX72XjNkrvaYc0bLs8I="), null, null, 1, 0),
                new CoreWebsocketServer(configCihper.Decrypt("WCsgy1XW50T8uX72XjNkrvaYc0bLs8I="), null, null, 1, 0),
                new CoreWebsocketServer(configCihper.Decrypt("WCsgy1XW50T8uX72XjNkrvaYc0bLs8I="), null, null, 1, 0)
            };
#pragma warning restore IDE0028, GCS0035, GCS3023, CA1810
        }

        /// <summary>EventArgs for API updates</summary>
        public class CudEventArgs : EventArgs {

            /// <summary>
            /// The constructor assigns this field without taking lockLIVEupdate; only the CUD
            /// setter locks.
            /// </summary>
            private string CUDmessage;
            public CudEventArgs(string messageData) => CUDmessage = messageData;

            public String CUD {
                get { return CUDmessage; }
                // Writes go through the shared lockLIVEupdate lock, but the getter reads without
                // it.
                set { lock (lockLIVEupdate) { CUDmessage = value; } }
            }

        }

        /// <summary>Event claass for completed API calls requesting the sources</summary>
        public class GetSourcesCompletedEventArgs : BaseApiCallCompletedEventArgs {

            /// <summary>
            /// The raw encrypted payload is kept next to the parsed Sources.
            /// </summary>
            public string EncSources {
                get;
                protected set;
            }

            public Tuple<List<CoreServer>, List<CoreWebsocketServer>, List<string>> Sources {
                get;
                protected set;
            }

            public GetSourcesCompletedEventArgs(string EncSources, CallError Error) : base(Error) {
                this.EncSources = EncSources;
                // Decryption and parsing run in the constructor, even when an error is passed in,
                // so any exception from Decrypt or ParseSources propagates out of construction.
                Sources = ParseSources(configCihper.Decrypt(EncSources));
            }
        }

        /// <summary>
        /// The segment argument is unused; the request headers are refreshed only once apiClient
        /// exists.
        /// </summary>
        private static void OnSegmentChanged(Segment segment) {
            if (apiClient != null) {
                _UpdateUserPrefsSegmentRequestHeaders(apiClient);
            }
        }

        /// <summary>
        /// This handler and the Ignore* handlers below match their events' signatures and discard
        /// their arguments.
        /// </summary>
        private static void IgnoreModalUserMessage(object a, ModalUserMessageEventArgs e) {
        }

        private static void IgnoreNetworkTroubles(object a, EventArgs e) {
        }

        private static void IgnoreSourcesSynchronized(object a, EventArgs e) {
        }

        private static void IgnoreReSelectSegment(object a, EventArgs e) {
        }

        private static void IgnoreRawDataReceived(object a, WebSocketMessageRawDataReceivedEventArgs e) {
        }

        private static void IgnoreConnectionSet(object a, WebSocketType e) {
        }

        private static void IgnoreConnectionLost(object a, WebSocketType e) {
        }

        private static void IgnoreCud(object a, CudEventArgs e) {
        }

        private static void IgnoreProcessLog(object a, EventArgs e) {
        }

        private static void ZStop() {
            Thread.Sleep(TimeSpan.FromSeconds(5));
        }

        private static void ZWaitShutdown() {
            // Blocks the calling thread for 60 × 1000 ms, which is 60 seconds.
            Thread.Sleep(60 * 1000);
        }

        /// <summary>
        /// Order matters: the lost-connection handler is notified first, then the timer is stopped
        /// so it does not fire again during reconnect. The count is incremented before
        /// CyclicSourceSelector sees it. The cast throws if the selector returns a different type.
        /// </summary>
        private static async void LiveBetsReconnectTimer_Elapsed(object a, ElapsedEventArgs e) {
            webSocketConnectionLostHandler(LiveBetsWebSocketInstance, WebSocketType.LiveBets);
            (a as System.Timers.Timer)!.Stop();
            websocketReconnectCount++;
            currentWebsocketServer =
                (CoreWebsocketServer)CyclicSourceSelector(websocketReconnectCount, CoreWebsocketIPs, ref currentWebsocketServerIndex)!;
            InitializeWebSocket(WebSocketType.LiveBets, null, null);
        }

        /// <summary>
        /// Shares websocketReconnectCount and currentWebsocketServerIndex with the LiveBets
        /// handler, so a reconnect of either socket advances the same server rotation.
        /// </summary>
        private static async void LiveScoresReconnectTimer_Elapsed(object a, ElapsedEventArgs e) {
            webSocketConnectionLostHandler(LiveScoresWebSocketInstance, WebSocketType.LiveScores);
            (a as System.Timers.Timer)!.Stop();
            websocketReconnectCount++;
            currentWebsocketServer =
                (CoreWebsocketServer)CyclicSourceSelector(websocketReconnectCount, CoreWebsocketIPs, ref currentWebsocketServerIndex)!;
            InitializeWebSocket(WebSocketType.LiveScores, null, null);
        }

        /// <summary>
        /// Being async void, callers cannot await this or observe exceptions thrown by GetSources.
        /// </summary>
        private async void ZStartAsync() {
            await GetSources(CancellationToken.None);
        }

        private static long GetPriority(CommonCoreServer r) {
            return r.Priority;
        }

        /// <summary>
        /// Membership relies on CoreServer equality as used by List.Contains.
        /// </summary>
        private static bool IsNotCoreIP(CoreServer s) {
            return !CoreIPs.Contains(s);
        }

        private static bool IsNotCoreWebsocketIP(CoreWebsocketServer s) {
            return !CoreWebsocketIPs.Contains(s);
        }

        private static bool IsNotCoreSource(string s) {
            return !CoreSources.Contains(s);
        }

        /// <summary>
        /// The key is a random integer from 0 to 999 times Weight. With weight 3 it falls in
        /// 0–2997, with weight 1 in 0–999, so ordering by key favours heavier servers; a weight of
        /// 0 always gives 0.
        /// </summary>
        private sealed class WeightedRandomKey {
            public Random random;

            internal long GetKey(CommonCoreServer server) => random.Next(0, 1000) * server.Weight;
        }

        /// <summary>
        /// The item is ignored, so ordering by this key shuffles the sequence; random must be
        /// assigned before GetKey is called.
        /// </summary>
        private sealed class RandomKey<T> {
            public Random random;

            internal double GetKey(T item) {
                return random.NextDouble();
            }
        }

        /// <summary>
        /// parsedSources must be set first; each predicate selects entries absent from the newly
        /// parsed sources.
        /// </summary>
        private sealed class MissingSourcesFilter {
            public Tuple<List<CoreServer>, List<CoreWebsocketServer>, List<string>> parsedSources;

            internal bool IsNotInIPs(CoreServer s) => !parsedSources.Item1.Contains(s);

            internal bool IsNotInWebsocketIPs(CoreWebsocketServer s) => !parsedSources.Item2.Contains(s);

            internal bool IsNotInSources(string s) {
                return !parsedSources.Item3.Contains(s);
            }
        }


        private sealed class GroupFilter<T0> where T0 : CommonCoreServer {
            public long group;

            internal bool IsInGroup(T0 s) => s.Group == group;
        }

        /// <summary>
        /// Keeps servers whose Group equals group, the same test as GroupFilter.
        /// </summary>
        private sealed class OtherGroupFilter<T0> where T0 : CommonCoreServer {
            public long group;

            internal bool IsInGroup(T0 s) => s.Group == group;
        }

        [Serializable]
        private sealed class GroupSelector<T> where T : CommonCoreServer
        {
            /// <summary>
            /// A single shared instance per T, which holds no state.
            /// </summary>
            public static readonly GroupSelector<T> Instance = new GroupSelector<T>();

            internal long GetGroup(T r) {
                return r.Group;
            }

            internal long GetGroupKey(T r) => r.Group;
        }


      #pragma warning restore
    }
}
