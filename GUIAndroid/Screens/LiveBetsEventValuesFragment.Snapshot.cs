/*
 * Fetches detailed live data for the single event identified by eventId and keeps a merged
 * snapshot of it. refreshEvents requests data, passing the snapshot's modify date or 0 when there
 * is none, and hands the result to OnEventsReceived. The first good payload becomes Snapshot, and
 * later ones are merged into it. FindEventDataInSnapshot then shows the event on the UI thread, or
 * finishes the activity if the event is gone. OnSnapshotNeeded fetches again when the snapshot
 * asks for changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.Widget;
using Android.Support.V7.Widget;
using Android.Views;
using Core;
using Core.BL;
using Core.BL.Managers;
using Core.DL;
using fastJSON;
using static Android.Support.V7.Widget.RecyclerView;
using static Android.Views.View;
using static Core.BL.SportTypePayloadCompletedEventArgs;
using SportEvent = Core.BL.SportEvent;

namespace GUIAndroid.Screens
{
	public partial class LiveBetsEventValuesFragment : LiveFragment
	{
		private async Task refreshEvents()
		{
			if (ClearAsyncOperations())
				return;

			// Each refresh gets its own token source, tracked in ctsList alongside any others.
			var cts = new System.Threading.CancellationTokenSource();
			ctsList.Add(cts);
			var cancellationToken = cts.Token;

			StopAutorefreshCountdown();
			AdjustRefreshMenuItem();

			try
			{
				var data = await BetsManager.GetLiveEventsDetailedTaskAsync(cancellationToken,
					Snapshot != null ? Snapshot.HttpModifyDate : 0L, new[] { eventId }, LanguageMapper.CurrentLanguage);
				HideLoading();

				// A cancelled source stays in ctsList; only a completed one is removed.
				if (!cancellationToken.IsCancellationRequested)
					ctsList.Remove(cts);
				AdjustRefreshMenuItem();

				if (isVisible)
				{
					if (!cancellationToken.IsCancellationRequested)
						await OnEventsReceived(data);
					ToggleWebsocketIfNecesary();
					refresher.Refreshing = false;
					if (data.Error != null)
						return;
					// After a successful fetch, the refresh item stays locked for 3 seconds unless
					// cancelled. The finally block unlocks it on every path, including a fetch
					// that throws.
					LockRefreshItem(true);

					try
					{
						if (!cancellationToken.IsCancellationRequested)
							await Task.Delay(3000, cancellationToken);
					}
					catch (OperationCanceledException)
					{
					}
				}
			}
			finally
			{
				LockRefreshItem(false);
			}
		}

		private async void OnSnapshotNeeded(long httpModifyDate)
		{
			try
			{
				var data = await BetsManager.GetLiveEventsDetailedTaskAsync(System.Threading.CancellationToken.None,
					httpModifyDate, new[] { eventId }, LanguageMapper.CurrentLanguage);

				if (data.Error == null && Snapshot != null)
				{
					await Snapshot.ApplyChanges(data, null, false);
					await FindEventDataInSnapshot();
				}
			}
			catch (System.Exception ex)
			{
				throw new System.Exception($"{ex.Message}\n{ex.StackTrace}");
			}
		}

		private async Task OnEventsReceived(SportTypePayloadCompletedEventArgs e)
		{
			if (e.Error != null)
			{
				(Activity as SlidingMenuActivity).ShowErrorDetails(Resource.String.LiveEventsHelpOnError, e.Error,
					() => refreshEvents());
			}
			else
			{
				// The handler is attached only once, because every later payload takes the merge
				// branch.
				if (Snapshot == null)
				{
					Snapshot = e;
					Snapshot.GetChangesNeededEvent += OnSnapshotNeeded;
				}
				else
					await Snapshot.ApplyChanges(e, null, false);

				await FindEventDataInSnapshot();
			}
		}

		async Task FindEventDataInSnapshot()
		{
			if (Snapshot != null)
			{
				// Flattens sport types, then championships, then events, and takes the first event
				// whose Id matches.
				SportEvent sportEvent =
					Snapshot.NewOrModifiedItems.Values.SelectMany(sportType => sportType.Championships.Values)
						.SelectMany(champ => champ.Events.Values)
						.FirstOrDefault(n => n.Id == eventId);

				if (sportEvent != null)
				{
					(Activity as Android.App.Activity).RunOnUiThread(async () => await RefreshContent(sportEvent));
				}
				else
				{
					(Activity as Android.App.Activity).Finish();
				}
			}
		}
	}
}
