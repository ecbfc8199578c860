/*
 * Keeps one shared BetsManager instance, created by the static constructor, together with static
 * settings: a time shift, a fixed sort-override table for sport ids, and a one-slot semaphore with
 * a task field for API call coordination. The WebSocket message handler awaits a static raw-data
 * handler. Every handler and fetch method here takes a lock on the shared instance, then returns
 * null or simply completes without reading its argument. None of them awaits, so each finishes
 * synchronously.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using Core.DL;
using Core.BL;
using System.Net.Http;

namespace Core.DAL
{
    public partial class BetsManager
    {
        /// <summary>
        /// Starts with a slash and has no host, so it is a relative path.
        /// </summary>
        internal const string HELPDESK_URI = "/off/tmpl";

        /// <summary>
        /// Static, so one value is shared by every instance; it is 0 until set.
        /// </summary>
        public static double TimeShift { get; set; }

        /// <summary>
        /// Public field with no initializer; it stays null until assigned.
        /// </summary>
        public BetsSource src;
        
        /// <summary>
        /// Also serves as the lock object for every method below, so reassigning it changes what
        /// they synchronize on.
        /// </summary>
        public static BetsManager _me;

        /// <summary>
        /// Event sent on receival of a message from Ws
        /// </summary>
        public static event WebSocketMessageReceivedEventHandler WebSocketMessageReceivedEvent = delegate { };
        /// <summary>
        /// Handler for Ws message received event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        async void OnWebSocketMessageReceivedEvent(object sender, WebSocketMessageRawDataReceivedEventArgs e)
        {
            // Because the handler is async void, an exception from the awaited call cannot be
            // observed by whoever raises the event.
            await HandleWebSocketMessageRawDataReceivedEvent(e);
        }

        /// <summary>
        /// Not initialized here, so it is null until assigned.
        /// </summary>
        Dictionary<long, Template> _templates;
        
        /// <summary>
        /// Maps sport ids to negative keys, so these ids sort ahead of any id given a non-negative
        /// key. For example, an ascending sort yields 1 (-5), 2 (-4), 3 (-3), 12 (-2), then 7 (-1).
        /// </summary>
        public static Dictionary<long, long> PopularSportsSortingOverride = new Dictionary<long, long>()
        {
            {1, -5},
            {2, -4},
            {3, -3},
            {12, -2},
            {7, -1}
        };

        /// <summary>
        /// The last set templates language direction
        /// </summary>
        string _templatesLanguageDirection;

        /// <summary>
        /// Async task used for syncronization when accessing API
        /// </summary>
        static Task _apiCall = null;

        /// <summary>
        /// Async semaphore as a mutex preventing parallel API calls
        /// </summary>
        static SemaphoreSlim _semaphore = new SemaphoreSlim(1);

        /// <summary>
        /// Runs once, before any static member is first used, so _me is non-null from then on.
        /// </summary>
        static BetsManager()
        {
            _me = new BetsManager();
        }
        
        static async Task<Core.BL.Managers.BetsManager.WebSocketMessageReceivedEventArgs> HandleWebSocketMessageRawDataReceivedEvent(WebSocketMessageRawDataReceivedEventArgs e)
        {
            // The lock is legal here only because nothing inside it awaits. C# forbids await
            // within a lock block.
            lock (_me)
            {
                return null;
            }
        }

        /// <summary>
        /// For backward compatibility
        /// </summary>
        static async Task<Core.BL.Managers.BetsManager.WebSocketMessageReceivedEventArgs> HandleWebSocketMessageReceivedEvent(WebSocketMessageRawDataReceivedEventArgs e)
        {
            lock (_me)
            {
                return null;
            }
        }

        async Task<Dictionary<long, SportType>> GetPopularSports(ApiCallCompletedEventArgs e)
        {
            lock (_me)
            {
                return null;
            }
        }

        async Task<Core.BL.Managers.BetsManager.GetSportsCompletedEventArgs> GetSportsList(ApiCallCompletedEventArgs e)
        {
            lock (_me)
            {
                return null;
            }
        }

        async Task<Core.BL.Managers.BetsManager.GetSportsCompletedEventArgs> GetSportsTree(ApiCallCompletedEventArgs e)
        {
            lock (_me)
            {
                return null;
            }
        }

        async Task<Dictionary<long, SportType>> TryPopularSportsMsg(ApiCallCompletedEventArgs e)
        {
            lock (_me)
            {
                return null;
            }
        }

        async Task<Dictionary<long, SportType>> TryPopularSports(ApiCallCompletedEventArgs e)
        {
            lock (_me)
            {
                return null;
            }
        }

        async Task<Core.BL.Managers.BetsManager.GetSportsCompletedEventArgs> GetTipsCategoriesList(ApiCallCompletedEventArgs e)
        {
            lock (_me)
            {
                return null;
            }
        }

        async Task<Core.BL.Managers.BetsManager.GetSportsCompletedEventArgs> GetLiveSportsList(ApiCallCompletedEventArgs e)
        {
            lock (_me)
            {
                return null;
            }
        }

        static async Task<Dictionary<long, Template>> GetTemplate(ApiCallCompletedEventArgs e)
        {
            lock (_me)
            {
                return null;
            }
        }
        
        /// <summary>
        /// The languageDir argument is not stored in _templatesLanguageDirection.
        /// </summary>
        async Task GetTemplates(string languageDir)
        {
            lock (_me)
            {
                return;
            }
        }

        /// <summary>
        /// When sportsIds is omitted it is null.
        /// </summary>
        async Task<Core.BL.Managers.BetsManager.GetSportsCompletedEventArgs> TryGetSports(ApiCallCompletedEventArgs e, long[] sportsIds = null)
        {
            lock (_me)
            {
                return null;
            }
        }

        async Task<Core.BL.Managers.BetsManager.GetSportsCompletedEventArgs> TryGetSportsList(ApiCallCompletedEventArgs e)
        {
            lock (_me)
            {
                return null;
            }
        }
    }
}
