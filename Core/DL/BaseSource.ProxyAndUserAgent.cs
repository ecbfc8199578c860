/*
 * Sets up shared static state for every BaseSource and manages its proxy and user agent settings.
 * The static constructor builds the config cipher, loads the server lists, attaches the websocket
 * timer handlers, reorders both server lists by priority and subscribes to segment changes. The
 * Tor proxy and user agent setters work under clientSettingsLock and call ResetProxy so that
 * persistent connections are rebuilt with the new settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net;
using System.Net.Http.Headers;
using System.IO;
using Core.BL;
using Newtonsoft.Json;
using Core.Utils;
using WebSocket4Net;
using System.Timers;
using System.Collections;
using System.Net.Security;
using Core.BL.Managers;

namespace Core.DL
{
    public partial class BaseSource
    {
        static BaseSource()
        {
            configCihper = new DataCipher(cipherKey, cipherSalt, cipherVector);
            LoadServers();
            CanUseWebSocket = true;

            //устанавливаем разделитель как в старых версиях РК
            DOUBLE_FORMAT.NumberDecimalSeparator = ".";

            if (CanUseWebSocket)
            {
                webSocketCheckTimer.Elapsed += WebSocketCheckTimer_Elapsed;
                webSocketPingTimer.Elapsed += WebSocketPingTimer_Elapsed;
            }
            // Servers end up sorted by descending Priority with random order among equal
            // priorities, so with priorities 2, 1, 1 the priority-2 server always comes first.
            // Cast restores the concrete server type.
            CoreServers = ShuffleIps(CoreServers).Cast<CoreServer>().ToList();
            CoreWebsocketIPAddresses = ShuffleIps(CoreWebsocketIPAddresses).Cast<CoreWebsocketServer>().ToList();


            SegmentsManager.ActiveSegmentChangedEvent += OnSegmentChanged;
        }
        public static void EnableTorProxy(int port)
        {
            lock (clientSettingsLock)
            {
                if (torProxy != null)
                {
                    // The port is read back from the proxy for an arbitrary URI. The same port
                    // returns without a reset, and a different port replaces the proxy.
                    if (torProxy.GetProxy(new Uri("http://google.com/")).Port != port)
                        torProxy = null;
                    else
                        return;
                }
                torProxy = new WebProxy(new Uri("socks5://localhost:" + port));
                //делаем переинициализацию постоянного подключения
                ResetProxy(torProxy, false);
            }
        }

        public static void DisableTorProxy()
        {
            lock (clientSettingsLock)
            {
                // Only a proxy that was set triggers a reset, so a repeated disable does nothing.
                if (torProxy != null)
                {
                    torProxy = null;
                    //делаем переинициализацию постоянного подключения
                    ResetProxy(torProxy, false);
                }
            }
        }

        protected static IEnumerable<CommonCoreServer> ShuffleIps(IEnumerable<CommonCoreServer> ips)
        {
            // Locks the passed collection itself, so callers sharing that list are serialized with
            // the shuffle.
            lock (ips)
            {
                // The seed keeps only the low 16 bits of the tick count, giving at most 65536
                // distinct orderings per tie group.
                Random random = new Random((int)DateTime.Now.Ticks & 0xFFFF);
                var servers = ips.OrderByDescending(s => s.Priority).ThenByDescending(s => random.Next()).ToList<CommonCoreServer>();
                return servers;
            }
        }

        private List<T> ShuffleList<T>(List<T> list)
        {
            Random rnd = new Random();
            return list.OrderBy(o => rnd.NextDouble()).ToList<T>();
        }

        public static void SetUserAgent(string family, string version)
        {
            // Validation happens before the lock is taken, so invalid input throws and leaves the
            // current agent untouched.
            if (String.IsNullOrWhiteSpace(family))
                throw new InvalidDataException("Parameter UserAgent 'family' is mandatory");
            if (String.IsNullOrWhiteSpace(version))
                throw new InvalidDataException("Parameter UserAgent 'version' is mandatory");
            lock (clientSettingsLock)
            {
                userAgentFamily = family;
                // Family and version are joined with no separator, for example "App" and "1.2"
                // become "App1.2".
                userAgent = family + version;
                userAgentVersion = version;
                //при смене User Agent закрываем все установленные соединения, т.к. при одном открытом соединении можно передавать без User Agent
                ResetProxy(torProxy, false);
            }
        }

        /// <summary>
        /// These getters read the fields without clientSettingsLock.
        /// </summary>
        public static string UserAgent
        {
            get
            {
                return userAgent;
            }
        }

        public static string ClientFamily
        {
            get
            {
                return userAgentFamily;
            }
        }

        public static string ClientVersion
        {
            get
            {
                return userAgentVersion;
            }
        }

        public static event EventHandler UpdateNeeded;
    }
}
