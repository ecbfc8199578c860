/*
 * Exposes process-wide static events, a shared CUD cookie value and a random-pick helper for the
 * BaseSource class. Each event's accessors add or remove subscribers on a static delegate field,
 * so every subscriber joins one multicast handler shared by all instances. CUD writes are
 * validated and taken under clientSettingsLock.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Core.BL;

namespace Core.DL
{
    public partial class BaseSource
    {
        public static event EventHandler NetworkTroubles
        {
            add { networkTroublesHandler += value; }
            remove { networkTroublesHandler -= value; }
        }

        public static event EventHandler SourcesSyncronized
        {
            add { sourcesSynchronizedHandler += value; }
            remove { sourcesSynchronizedHandler -= value; }
        }

        public static event EventHandler ReSelectSegmentNeedeEvent
        {
            add { reSelectSegmentNeededHandler += value; }
            remove { reSelectSegmentNeededHandler -= value; }
        }

        public static event WebSocketMessageReceivedEventHandler WebSocketMessageReceivedEvent
        {
            add { webSocketMessageReceivedHandler += value; }
            remove { webSocketMessageReceivedHandler -= value; }
        }

        public static event WebSocketEventHandler WebSocketConnectionLostEvent
        {
            add { webSocketConnectionLostHandler += value; }
            remove { webSocketConnectionLostHandler -= value; }
        }

        public static event WebSocketEventHandler WebSocketConnectionSetEvent
        {
            add { webSocketConnectionSetHandler += value; }
            remove { webSocketConnectionSetHandler -= value; }
        }

        public static event EventHandler<CudEventArgs> CudValueReceived
        {
            add { cudValueReceivedHandler += value; }
            remove { cudValueReceivedHandler -= value; }
        }

        public static string CUD
        {
            get
            {
                return cud;
            }
            set
            {
                // A null, empty or whitespace-only value throws, so a failed set leaves the stored
                // cookie unchanged.
                if (string.IsNullOrWhiteSpace(value))
                {
                    throw new InvalidDataException("CUD Cookie value was set to an empty string.");
                }

                // Writes are serialized on clientSettingsLock, but the getter reads the field
                // without taking the lock.
                lock (clientSettingsLock)
                {
                    cud = value;
                }
            }
        }

        /// <summary>
        /// Returns null for an empty sequence, otherwise a uniformly chosen element; for example,
        /// three items give Next(3) an index of 0, 1 or 2. src is enumerated by each Count call and
        /// again by ElementAt, so it must yield the same items every time.
        /// </summary>
        private static object RandomElementOrDefault(IEnumerable<object> src)
        {
            if (src.Count() < 1) return null;

            int index = new Random().Next(src.Count());

            return src.ElementAt(index);
        }
    }
}
