/*
 * Shows the live championships of the chosen sports in an expandable list and raises
 * LiveEventSelected with a tapped child row's id. On resume it fills the list from a cached sports
 * dictionary, expands every group, then fetches fresh data. A successful reply replaces the cache
 * and stamps dataTimestamp, which OnStop needs before it writes the cache back. Two timers drive
 * updates: the inherited autorefresh timer counts ticks on the UI thread and refetches after
 * dataAutorefreshInterval, and a one-second timer rebinds the adapter so shown times change.
 * refreshEvents registers its cancellation source with the host SlidingMenuActivity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.OS;
using Android.Views;
using Android.Widget;
using Core;
using Core.BL;
using Core.BL.Managers;
using Core.DL;

namespace GUIAndroid.Screens
{
	public class LiveEventSelectFragment : LiveFragment
	{
		/// <summary>
		/// A null selectedSports is stored as an empty array, so the later Contains filters get an
		/// array from the arguments.
		/// </summary>
		public static LiveEventSelectFragment NewInstance(long[] selectedSports)
		{
			var fragment = new LiveEventSelectFragment
			{
				Arguments = new Bundle()
			};
			fragment.Arguments.PutLongArray(global::i.a(1840), selectedSports ?? new long[0]);
			return fragment;
		}

		public Action<long> LiveEventSelected;

		private ExpandableListView _list;
		private LiveBetsChampionshipsExpandableListAdapter _adapter;
		private long[] _selectedSports;
		private System.Timers.Timer _champsTimesTimer;

		public LiveEventSelectFragment()
		{
			// A no-op default lets ListOnChildClick invoke the delegate without a null check.
			LiveEventSelected = _ => { };
			autorefreshTimer.Elapsed += OnTimerElapsedLive;
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			return inflater.Inflate(Resource.Layout.LiveEventSelect, container, false);
		}

		public override void OnViewCreated(View view, Bundle savedInstanceState)
		{
			base.OnViewCreated(view, savedInstanceState);
			// A restored instance state takes precedence over the creation arguments; both are
			// read under the same key.
			if (savedInstanceState != null)
			{
				_selectedSports = savedInstanceState.GetLongArray(global::i.a(1840));
			}
			else
			{
				_selectedSports = Arguments.GetLongArray(global::i.a(1840));
			}
			
			_list = view.FindViewById<ExpandableListView>(Resource.Id.live_event_select_list);
			_adapter = new LiveBetsChampionshipsExpandableListAdapter(Context, new Dictionary<long, Championship>());
			_list.SetAdapter(_adapter);

			// Ticks every 1000 ms from creation; OnDestroyView unsubscribes, stops, disposes and
			// nulls it, so a second call skips the block.
			_champsTimesTimer = new System.Timers.Timer
			{
				Interval = 1000,
				Enabled = true
			};
			_champsTimesTimer.Elapsed += UpdateShownChampsTimes;
			
			_list.ChildClick += ListOnChildClick;
		}

		public override void OnDestroyView()
		{
			if (_champsTimesTimer != null)
			{
				_champsTimesTimer.Elapsed -= UpdateShownChampsTimes;
				_champsTimesTimer.Stop();
				_champsTimesTimer.Dispose();
				_champsTimesTimer = null;
			}
			base.OnDestroyView();
		}

		private async Task SaveDataToCache()
		{
			try
			{
				// dataTimestamp is set only by OnEventsReceived and cleared by LoadDataFromCache,
				// so only data fetched since the last load is written, carrying its fetch time.
				if (dataTimestamp.HasValue)
				{
					await CachingManager.PutData(cache, global::i.a(1814), dataTimestamp.Value);
				}
			}
			catch (Exception e)
			{
				LogAnalyticsException(e);
			}
		}
		
		private async Task LoadDataFromCache()
		{
			var sports = new Dictionary<long, Championship>();
			try
			{
				// Passes a cutoff 300 seconds before now along with the key.
				var betsLive = await CachingManager.GetData<Dictionary<long, SportType>>(global::i.a(1814), DateTime.UtcNow.AddSeconds(-300));
				if (betsLive != null)
				{
					cache = betsLive;

					// Keeps championships of selected sports only; a championship id repeated
					// across sports makes Add throw, which lands in the catch and resets the cache
					// to empty.
					foreach (var sport in cache.Values)
					{
						if (!_selectedSports.Contains(sport.Id))
						{
							continue;
						}
						
						foreach (var championship in sport.Championships.Values)
						{
							sports.Add(championship.Id, championship);
						}
					}
					
					_adapter.SetData(sports);
					_adapter.NotifyDataSetChanged();
				}
				else
				{
					cache = new Dictionary<long, SportType>();
				}
			}
			catch (Exception e)
			{
				cache = new Dictionary<long, SportType>();
				LogAnalyticsException(e);
			}

			dataTimestamp = null;
		}

		public override async void OnResume()
		{
			base.OnResume();

			await LoadDataFromCache();

			// Groups are expanded only when cached data exists; the network fetch below runs
			// either way.
			if (cache.Count > 0)
			{
				for (var i = 0; i < _adapter.GroupCount; i++)
				{
					_list.ExpandGroup(i);
				}	
			}

			await refreshEvents();
		}

		public override async void OnStop()
		{
			base.OnStop();

			await SaveDataToCache();
		}

		public async Task refreshEvents()
		{
			try
			{
				var menu = Activity as SlidingMenuActivity;

				// When ClearAsyncOperations returns true, no request is started.
				if (menu.ClearAsyncOperations())
				{
					return;
				}
				
				var cts = new CancellationTokenSource();
				menu.AddCts(cts);

				// The countdown is paused during the request and restarted after the reply, error
				// or not, as long as the fragment is still visible.
				stopAutorefreshCountdown();
				
				var cToken = cts.Token;

				menu.AdjustRefreshMenuItem();

				try
				{
					var result = await BetsManager.GetLiveEventsTaskAsync(cToken, LanguageMapper.CurrentLanguage);

					if (Activity == null)
					{
						return;
					}

					if (!cToken.IsCancellationRequested)
					{
						menu.RemoveCts(cts);
					}

					menu.AdjustRefreshMenuItem();
					
					// If hidden by now, the reply is dropped and the countdown stays stopped.
					if (!isVisible)
					{
						return;
					}

					if (!cToken.IsCancellationRequested)
					{
						OnEventsReceived(result);
					}

					startAutorefreshCountdown();

					// After a success the refresh item stays locked for 3 seconds before the
					// finally unlocks it; after an error it unlocks at once.
					if (result.Error == null)
					{
						LockRefreshItem(true);

						await Task.Delay(3000);
					}
				}
				finally
				{
					LockRefreshItem(false);
				}
			}
			catch (Exception e)
			{
				LogAnalyticsException(e);
			}
		}

		public void OnEventsReceived(BetsManager.GetSportsCompletedEventArgs res)
		{
			SlidingMenuActivity menu = Activity as SlidingMenuActivity;

			// On error the current list, cache and timestamp are left unchanged.
			if (res.Error != null)
			{
				menu.ShowErrorDetails(Resource.String.TryRefreshAgainLater, res.Error, null);
				return;
			}

			menu.HideErrorDetails();
			var sports = new Dictionary<long, Championship>();
			cache = res.Reply;
			dataTimestamp = DateTime.UtcNow;
			
			// A null reply leaves the list empty, which shows the no-bets hint.
			if (cache != null)
			{
				foreach (var sport in res.Reply.Values)
				{
					if (!_selectedSports.Contains(sport.Id))
					{
						continue;
					}

					foreach (var championship in sport.Championships.Values)
					{
						sports.Add(championship.Id, championship);
					}
				}
			}

			_adapter.SetData(sports);
			_adapter.NotifyDataSetChanged();

			int groupsCount;

			for (groupsCount = 0; groupsCount < _adapter.GroupCount; ++groupsCount)
			{
				_list.ExpandGroup(groupsCount);
			}

			if (sports.Count < 1)
			{
				menu.ShowHint(Resource.String.NoAvailableLiveBets);
			}
			else
			{
				menu.HideHint();
			}
		}
		
		private void OnTimerElapsedLive(object sender, System.Timers.ElapsedEventArgs e)
		{
			if (Activity != null)
			{
				Activity.RunOnUiThread(CountdownTimer);
			}
		}

		private async void CountdownTimer()
		{
			// Progress grows on every tick even while hidden, but refresh happens only when
			// visible; with an interval of 30, the 31st tick resets progress to 0 and refetches.
			autorefreshProgress = autorefreshProgress + 1;
			if (!isVisible)
			{
				return;
			}
			AdjustAutorefreshProgress();
			if (autorefreshProgress <= dataAutorefreshInterval)
			{
				return;
			}
			autorefreshProgress = 0;
			Logging.Log(global::i.a(7938));
			await refreshEvents();
		}

		private void ListOnChildClick(object sender, ExpandableListView.ChildClickEventArgs childClickEventArgs)
		{
			Logging.Log(global::i.a(1828), childClickEventArgs.Id);
			LiveEventSelected(childClickEventArgs.Id);
		}

		private void UpdateShownChampsTimes(object sender, System.Timers.ElapsedEventArgs e)
		{
			var activity = Activity;
			if (activity == null)
			{
				return;
			}
			// Timer events arrive off the UI thread, so the adapter is notified through
			// RunOnUiThread.
			activity.RunOnUiThread(() =>
			{
				if (isVisible)
				{
					_adapter.NotifyDataSetChanged();
				}
			});
		}
	}
}
