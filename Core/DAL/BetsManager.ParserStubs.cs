/*
 * Turns API call results into the completed-event argument objects used by the business-layer bets
 * manager. The live sports parser walks the payload's "sports" array, converts each element into a
 * domain SportType through a JSON round trip, and keeps one instance per equal value. The detailed
 * live and offline event parsers pass the whole payload object to an event-args constructor. Those
 * parsers return null when that constructor throws. The future-events and post-parse methods build
 * their results from the call's flags and error alone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Com.Prolinecore.Mobile.Manage.Api.Android.JSON;
using Core.DL;
using Newtonsoft.Json;
using Object = Java.Lang.Object;
using Thread = Java.Lang.Thread;
using Core.BL;
using Core.Utils.Networking;
using EventResult = Core.BL.SportEvent.EventResult;
using Group = Core.BL.SportEvent.Group;
using GroupType = Core.BL.SportEvent.GroupType;
using Socket = WebSocket4Net;
using Result = Core.DL.Result;

namespace Core.DAL
{
	public partial class BetsManager
	{
		/// <summary>
		/// The payload is cast to JObject before any try block. A payload of another type therefore
		/// faults the returned task rather than yielding an empty list.
		/// </summary>
		private async Task<BL.Managers.BetsManager.GetSportsCompletedEventArgs> ParseGetLiveSportsApiCallCompletedEventArgs(BaseApiCallCompletedEventArgs a, bool isSnapshot)
		{
            JObject sports_payload = (JObject)a.Payload;
            JArray eventsFromJSON = sports_payload.GetJArray("sports");

            List<SportType> sports = new List<SportType>();

            for (int i = 0; i < eventsFromJSON.Count; i++)
            {
                // A failure while converting any single element is caught inside the loop. That
                // element is left out, and parsing continues with the next index, so one bad entry
                // does not stop the rest.
                try
                {
                    // Each element is serialized back to a JSON string and wrapped into the API
                    // SportType model. SportType.CreateFromApiSportTypes then maps that model to
                    // the domain type.
                    var jsonSportType = BL.ApiTransferManager.WrapObjectFromJson<BL.ApiObjects.JsonApiSports.SportType>(JsonConvert.SerializeObject(eventsFromJSON[i] as JToken));
                    var sportType = SportType.CreateFromApiSportTypes(jsonSportType);
                    // Contains compares by SportType's Equals. For elements A, B and A2, where A2
                    // equals A, the list ends as A, B.
                    if (!sports.Contains(sportType))
                    {
                        // Default adjustment runs only on items that are added, so a dropped
                        // duplicate is never adjusted.
                        sportType.CheckAndChangeDefaultStranges();
                        sports.Add(sportType);
                    }
                }catch(Exception e)
                {

                }
                
            }
            
            // The call's error travels with whatever sports were collected, so a caller can
            // receive both a partial list and an error.
            return new BL.Managers.BetsManager.GetSportsCompletedEventArgs(sports, a.Error);
		}

		private async Task<BL.Managers.BetsManager.GetExtrasCompletedEventArgs> ParsePayloadExtrasAsync(Core.DL.ApiCallCompletedEventArgs a)
		{
            return null;
		}
		
		public async Task<SportTypePayloadCompletedEventArgs> ParsePayloadLiveEventsDetailed(DL.ApiCallCompletedEventArgs args, bool isSnapshot)
		{
			// A wrong payload type faults the task here, because the cast sits outside the try.
			// Only an exception thrown by the args constructor becomes a null result.
			JObject jsonObj = (JObject)args.Payload;

			try
			{
				return new SportTypePayloadCompletedEventArgs(jsonObj, isSnapshot, args.Error);
			}
			catch (Exception e)
			{
			}

			return null;
		}

		/// <summary>
		/// eventIds defaults to null and is forwarded to the args constructor exactly as given. As
		/// with the live parser, only constructor failures become a null result.
		/// </summary>
		public async Task<BasePayloadCompletedEventArgs<SportType>> ParseOfflineEventsWithExtras(DL.ApiCallCompletedEventArgs args, bool isSnapshot, long[] eventIds = null)
		{
			JObject jsonObj = (JObject)args.Payload;

			try
			{
				return new BasePayloadCompletedEventArgs<SportType>(jsonObj, isSnapshot, eventIds, args.Error);
			}
			catch (Exception e)
			{
			}

			return null;
		}

		private async Task<BL.Managers.BetsManager.GetTotoWinBetsCompletedEventArgs> ParseGetTotoWinAsync(DL.ApiCallCompletedEventArgs a)
		{
			return null;
		}

		private async Task<BL.Managers.BetsManager.GetTotoBetsCompletedEventArgs> ParseGetTotoBetsAsync(DL.ApiCallCompletedEventArgs a)
		{
			return null;
		}

		private async Task<BL.Managers.BetsManager.GetTotoListCompletedEventArgs> ParseGetTotoListAsync(DL.ApiCallCompletedEventArgs a)
		{
			return null;
		}

		private async Task<BL.Managers.BetsManager.GetTotoListCompletedEventArgs> ParseUpdateTotoAsync(DL.ApiCallCompletedEventArgs a)
		{
			var tcs = new TaskCompletionSource<BL.Managers.BetsManager.GetTotoListCompletedEventArgs>();

			return await tcs.Task;
		}

		private async Task<BL.Managers.BetsManager.TotoCheckoutCompletedEventArgs> ParseTotoCheckoutAsync(DL.ApiCallCompletedEventArgs a)
		{
			var tcs = new TaskCompletionSource<BL.Managers.BetsManager.TotoCheckoutCompletedEventArgs>();
			return await tcs.Task;
		}

        private async Task ParseCommonEvent(SportEvent.GroupsContainer a, long sport, string sportName, string country, long? championshipId, Dictionary<string,object> champEvent, string eventStatus)
        {
		}

		public async Task ParseCommonExtrasLine(Dictionary<long, SportEvent.GroupsContainer> eventCoeffs, Dictionary<string, object> jsonEventExtras, string nowParsingEvent, SportEvent sportEvent, BaseApiCallCompletedEventArgs args)
		{
        }

		private async Task<BL.Managers.BetsManager.GetFutureLiveEventsCompletedEventArgs> ParseFutureOfflineEventsAsync(DL.ApiCallCompletedEventArgs a)
		{
			List<FutureLiveEventEntity> entities = new List<FutureLiveEventEntity>();

			// Callers receive an empty entity list together with the call's IsEmpty flag, whatever
			// the payload holds.
			return new BL.Managers.BetsManager.GetFutureLiveEventsCompletedEventArgs(entities, a.IsEmpty);
		}

		private BL.Managers.BetsManager.GetSportsCompletedEventArgs PostParseOfflineApiCallCompletedEventArgs(DL.ApiCallCompletedEventArgs a)
		{
			// The result pairs a null sports list with the call's error, so consumers have to
			// handle a null list.
			return new BL.Managers.BetsManager.GetSportsCompletedEventArgs(null, a.Error);
		}

		public static async Task<BL.Managers.BetsManager.GetSportsCompletedEventArgs> GetOfflineSportsTaskAsync(CancellationToken token, string LangIso3)
		{
            var tcs = new TaskCompletionSource<BL.Managers.BetsManager.GetSportsCompletedEventArgs>();
            return await tcs.Task;
        }

		public static async Task<BL.Managers.BetsManager.GetSportsCompletedEventArgs> GetLiveSportsTaskAsync(CancellationToken token, string LangIso3)
		{
            return null;
		}

		public static async Task<BL.Managers.BetsManager.GetSportsCompletedEventArgs> GetOfflineChampionshipsTaskAsync(CancellationToken token, long[] sportIds, string LangIso3)
		{
            return null;
		}
	}
}
