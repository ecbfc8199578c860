/*
 * Keeps a sport tree payload current by combining full snapshots or incremental deltas with web
 * socket messages buffered in the meantime. ApplyChanges either takes a snapshot's contents or
 * merges a delta and prunes deleted ids. It then records the payload's modify date, replays
 * matching buffered messages in counter order, and finally pushes the result into a cart.
 * WebSocketBuffer, HttpModifyDate and LastProcessedMessageCounter are the state linking these
 * steps: ApplyChanges resets the counter, and the replay advances both the date and the counter. A
 * separate background loop retries fetching live events whose ids are still unknown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Core.BL;
using Core.BL.Managers;
using Core.DL;

#nullable enable
namespace Core.BL
{
	public partial class SportTypePayloadCompletedEventArgs : BasePayloadCompletedEventArgs<SportType>
	{
		#region MergeBuffer

		/// <summary>
		/// Holds main and extra GroupsContainer maps keyed by long id; the constructor swaps null
		/// arguments for empty dictionaries, so a new buffer starts with both maps non-null.
		/// </summary>
		protected class UnknownCoeffsBuffer
		{
			private Dictionary<long, SportEvent.GroupsContainer>? mains;
			private Dictionary<long, SportEvent.GroupsContainer>? extras;

			public Dictionary<long, SportEvent.GroupsContainer>? Mains { get => mains; set => mains = value; }
			public Dictionary<long, SportEvent.GroupsContainer>? Extras { get => extras; set => extras = value; }

			public UnknownCoeffsBuffer(Dictionary<long, SportEvent.GroupsContainer> Mains,
				Dictionary<long, SportEvent.GroupsContainer> Extras)
			{
				this.Mains = Mains != null ? Mains : new Dictionary<long, SportEvent.GroupsContainer>();
				this.Extras = Extras != null ? Extras : new Dictionary<long, SportEvent.GroupsContainer>();
			}
		}

		#endregion MergeBuffer

		/// <summary>
		/// SocketReceived method
		/// </summary>
		/// <param name="e">received payload args</param>
		/// <param name="Cart">cart to apply the changes to</param>
		/// <param name="cleanWebSocketMessage">release the payload when done</param>
		public override async Task ApplyChanges(BasePayloadCompletedEventArgs<SportType>? e, CommonCart? Cart, bool cleanWebSocketMessage)
		{
			try
			{
				// Resetting the counter to zero lets the replay below accept every buffered
				// message not older than this payload's date, whatever counters were applied
				// before.
				LastProcessedMessageCounter = 0;

				// is snapshot msg
				if (e!.IsSnapshot)
				{
					DeletedEventsIds = e.DeletedEventsIds;
					NewOrModifiedItems = e.NewOrModifiedItems;
					Error = e.Error;
					isSnapshot = e.IsSnapshot;
				}
				else
				{
					if (NewOrModifiedItems != null)
						MergeSports.Invoke(e.NewOrModifiedItems, false);

					if (e.DeletedEventsIds != null && e.DeletedEventsIds.Count > 0)
					{
						// The single DeletedEventsIds set is matched against event, championship
						// and sport ids in turn: events are removed through their parent
						// championship, championships through their parent sport, and sports from
						// the top-level map.
						var eventsToRemove = NewOrModifiedItems!.Values.SelectMany(s => s.Championships.Values)
							.SelectMany(c => c.Events.Values).Where(ev => e.DeletedEventsIds.Contains(ev.Id)).ToList();

						foreach (SportEvent ev in eventsToRemove)
							((Championship)ev.Parent).Events.Remove(ev.Id);

						var champsToRemove = NewOrModifiedItems.Values.SelectMany(s => s.Championships!.Values)
							.Where(c => e.DeletedEventsIds.Contains(c.Id)).ToList();

						foreach (Championship c in champsToRemove)
							((SportType)c.Parent).Championships.Remove(c.Id);

						var sportsToRemove = NewOrModifiedItems.Values.Where(s => e.DeletedEventsIds.Contains(s.Id)).ToList();
						foreach (SportType s in sportsToRemove)
							NewOrModifiedItems.Remove(s.Id);
					}
				}

				// Must be set before the replay, since matchWebSocketMessage compares each
				// buffered message's date against it.
				HttpModifyDate = e.HttpModifyDate;
				tryMergeFromWebSocketBufferToMain();

				if (Cart != null)
				{
					await CartManager.ApplyChangesToTheCart(Cart, NewOrModifiedItems);
				}
			}
			catch (Exception d)
			{
				// The exception is not rethrown; zeroing HttpModifyDate makes the next date check
				// accept any message dated zero or later.
				Console.WriteLine(d.StackTrace);
				HttpModifyDate = 0;
				ResetSocketState();
			}
			finally
			{
				// e is a parameter, so nulling it only drops this method's own reference before
				// forcing a collection.
				if (cleanWebSocketMessage)
				{
					e = null;
					GC.Collect();
				}
			}
		}

		private void tryAddToWebSocketBuffer(BetsManager.WebSocketMessageReceivedEventArgs a)
		{
				// The oldest entry is dropped only when the count already exceeds the size, so
				// with a size of 3 the buffer settles at 4 entries.
				if (WebSocketBuffer.Count > WebSocketBufferSize)
					WebSocketBuffer.RemoveAt(0);

				WebSocketBuffer.Add(a);
		}

		/// <summary>
		/// A message qualifies only if it is no older than the last applied date and its counter is
		/// past the last applied one.
		/// </summary>
		private bool matchWebSocketMessage(BetsManager.WebSocketMessageReceivedEventArgs a) => (a.WebSocketMessageArgs.ModifyDate >= HttpModifyDate && a.WebSocketMessageArgs.Counter > LastProcessedMessageCounter);
 
		private void tryMergeFromWebSocketBufferToMain()
		{
			// The filter is evaluated once into a list, so date and counter updates inside the
			// loop do not re-filter it; ordering by counter applies messages in sequence.
			var mergeBuffer = WebSocketBuffer.Where(matchWebSocketMessage).OrderBy(a => a.WebSocketMessageArgs.Counter).ToList();

			if (mergeBuffer.Count > 0)
				mergeBuffer.ForEach(item =>
				{
					if (item.Sports != null)
						MergeSports.Invoke(item.Sports, true);

					if (item.Mains != null)
						MergeMains.Invoke(item.Mains);
					if (item.Extras != null)
						MergeExtras.Invoke(item.Extras);

					// Advancing date and counter to each applied message makes a later replay skip
					// it.
					HttpModifyDate = item.WebSocketMessageArgs.ModifyDate;

					LastProcessedMessageCounter = item.WebSocketMessageArgs.Counter;
				});
		}

		#region Unknown Events Handling

		/// <summary>
		/// Being async void, callers cannot await it or see its errors; the loop runs on a pool
		/// thread and blocks on each request.
		/// </summary>
		private async void ProcessUnknownEvents()
		{
			await Task.Run(() => {
				var i = 0;

				while (UnknownEventsIds.Count > 0)
				{
					try
					{
						i++;

						// Five attempts are made; on the sixth pass the remaining ids are dropped
						// after one more sleep. If IsLive is false, no request is sent but passes
						// still count, so the ids are cleared after about 18 seconds.
						if (i > 5)
						{
							UnknownEventsIds.Clear();
							return;
						}

						if (IsLive)
						{
							var eventIds = UnknownEventsIds.ToArray();
							var response = BetsManager.GetLiveEventsTaskAsync(CancellationToken.None,
								eventIds, LanguageMapper.CurrentLanguage);
							response.Wait();

							if (response.Result.Error == null)
							{
								if (response.Result.Reply == null)
								{
									UnknownEventsIds.Clear();
								}
								else
								{
									// Only ids present in the reply are removed; others stay for
									// the next attempt, while a null reply with no error clears
									// them all.
									foreach (long id in response.Result.Reply.Values
										.SelectMany(s => s.Championships.Values.SelectMany(c => c.Events.Values.Select(e => e.Id))).ToList())
										UnknownEventsIds.Remove(id);
								}

								// неизвестные события прогрузились - обновляем имена событий в придачу к появившимся коэффам				
								if (NamesSynchronisedEvent != null)
									NamesSynchronisedEvent.Invoke(response.Result.Reply, this);
							}
						}
					}
					catch (Exception e)
					{
						Logging.Error(e.Message);
					}
					finally
					{
						// Runs on every pass, including after an exception, spacing attempts 3
						// seconds apart.
						System.Threading.Thread.Sleep(3000);
					}
				}
			});
		}

		#endregion Unknown Events Handling

		#region Snapshot

		/// <summary>
		/// Setting flag that a new snaphot has come so that there is nothing to merge the latest snapshot with
		/// </summary>
		public SportTypePayloadCompletedEventArgs SetIsSnapshot(bool isSnapshot)
		{
			// Returns the same instance so the call can be chained.
			this.isSnapshot = isSnapshot;
			return this;
		}

#endregion
	}
}
