/*
 * Shows live sport types in a list and reports the user's choice through SportTypeSelected, either
 * as the checked ids when OK is pressed or as a single id when a row is clicked. On resume it
 * first shows sport types cached within the last 300 seconds and reapplies any saved selection,
 * then fetches a fresh list from BetsManager. A fresh list replaces the adapter data but keeps the
 * currently checked ids. A timer adds one tick per event on the UI thread and refetches once the
 * count passes dataAutorefreshInterval. On stop, the inherited cache is written back only when
 * dataTimestamp is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using Android.Support.V4.Widget;
using Android.Views;
using Android.Widget;
using Core;
using Core.BL;
using static Core.BL.CommonForm;
using Core.BL.Managers;
using Core.DL;

namespace GUIAndroid.Screens
{
	public class LiveSportTypeSelectFragment : LiveFragment
	{
		/// <summary>
		/// Starts as an empty delegate, so it can be invoked without a null check.
		/// </summary>
		public Action<long[]> SportTypeSelected = delegate {};

		#region Controls

		Button btnOK;
		ListView lvSportTypes;
		SportTypesAdapter adapter;

		/// <summary>
		/// Holds the checked ids restored from saved state and kept current by
		/// OnAdapterSelectionChanged; OnResume applies them only after non-empty cached data is
		/// loaded.
		/// </summary>
		long[] initSelection;

		#endregion

		public LiveSportTypeSelectFragment()
		{
			// Subscribed once per instance in the constructor, not in a lifecycle method.
			autorefreshTimer.Elapsed += HandleAutoRefreshTimer;
		}

		#region Lifecycle

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var view = base.OnCreateView(inflater, container, savedInstanceState);

			view = inflater.Inflate(Resource.Layout.LiveSportTypeSelect, container, false);
			lvSportTypes = view.FindViewById<ListView>(Resource.Id.listSportTypes);
			lvSportTypes.ItemsCanFocus = false;

			// Starts with no items; OnResume and OnSportTypesReceived fill it.
			adapter = new SportTypesAdapter(Activity, new Dictionary<long, SportType>());
			adapter.ItemsSelectionChanged += OnAdapterSelectionChanged;

			btnOK = view.FindViewById<Button>(Resource.Id.btn_ok);
			btnOK.Click += OnButtonOKClick;

			lvSportTypes.ItemClick += OnItemClicked;
			lvSportTypes.Adapter = adapter;

			// Hides OK at first, because the new adapter has nothing checked yet.
			adjustButtonOk();

			return view;
		}

		public override void OnSaveInstanceState(Bundle outState)
		{
			Logging.Log("OnSaveInstanceState");
			// Read back under the same "selection" key in OnActivityCreated.
			outState.PutLongArray("selection", adapter.GetCheckedItemIds());
			base.OnSaveInstanceState(outState);
		}

		public override void OnActivityCreated(Bundle savedInstanceState)
		{
			base.OnActivityCreated(savedInstanceState);

			if (savedInstanceState != null)
				initSelection = savedInstanceState.GetLongArray("selection");
		}

		public override async void OnResume()
		{
			base.OnResume();

			try
			{
				// Showing cached data first fills the list while the network request is still
				// running.
				await lookForCachedSportsTask();

				if (cache.Count > 0)
				{
					adapter.SetData(cache);

					if (initSelection != null)
					{
						adapter.SetCheckedItemIds(initSelection);
					}

					adapter.NotifyDataSetChanged();

					adjustButtonOk();
				}

				await getSportsTask();
			}
			catch (Exception e)
			{
				LogAnalyticsException(e);
			}
		}

		protected override async void HandleRefresh(object sender, EventArgs e)
		{
			// Clickable marks the refresher locked after a reply; while it is locked, a pull only
			// resets the spinner instead of starting a second request.
			if (!refresher.Clickable)
			{
				await getSportsTask();
			}

			refresher.Refreshing = false;
		}

		public override async void OnStop()
		{
			try
			{
				base.OnStop();

				await saveCacheedSportsTask();
			}
			catch (Exception e)
			{
				LogAnalyticsException(e);
			}
		}

		#endregion

		#region Methods

		private async Task lookForCachedSportsTask()
		{
			try
			{
				// Passes a cutoff 300 seconds before the current UTC time.
				var value = await CachingManager.GetData<Dictionary<long, SportType>>(CachingData.SCOREBOARD_SPORTTYPES, DateTime.UtcNow.AddSeconds(-300));

				if (value != null)
				{
					cache = value;
				}
				else
				{
					cache = new Dictionary<long, SportType>();
				}
			}
			catch (Exception ex)
			{
				cache = new Dictionary<long, SportType>();
				LogAnalyticsException(ex);
			}

			// With dataTimestamp cleared, saveCacheedSportsTask writes nothing until something
			// sets it again.
			dataTimestamp = null;
		}

		private async Task saveCacheedSportsTask()
		{
			try
			{
				if (dataTimestamp != null)
				{
					await CachingManager.PutData(cache, CachingData.SCOREBOARD_SPORTTYPES, (DateTime)dataTimestamp);
				}
			}
			catch (Exception ex)
			{
				LogAnalyticsException(ex);
			}
		}

		private async Task getSportsTask()
		{
            try
            {
                var activity = Activity as SlidingMenuActivity;
                // Proceeds only if the activity had no pending operations to clear; otherwise this
                // refresh is skipped silently.
                if (!activity.ClearAsyncOperations())
                {
                    var cts = new CancellationTokenSource();
                    // Registers the token with the activity, so a later ClearAsyncOperations call
                    // can cancel this request.
                    activity.AddCts(cts);
                    stopAutorefreshCountdown();
                    activity.AdjustRefreshMenuItem();

                    try
                    {
                        var response = await BetsManager.GetLiveSportsTaskAsync(cts.Token, LanguageMapper.CurrentLanguage);

                        // The activity removes the token only when it was not cancelled.
                        if (cts.Token.IsCancellationRequested == false)
                            activity.RemoveCts(cts);

                        activity.AdjustRefreshMenuItem();

                        // While the fragment is hidden, the reply is dropped and the autorefresh
                        // countdown is not restarted.
                        if (isVisible)
                        {
                            if (cts.Token.IsCancellationRequested == false)
                            {
                                OnSportTypesReceived(response);
                            }

                            startAutorefreshCountdown();
                            refresher.Refreshing = false;

                            if (response.Error == null)
                            {
                                // After a reply without an error, refresh stays locked for 3
                                // seconds; the finally block unlocks it on every path, including
                                // failures.
                                LockRefreshItem(true);

                                await Task.Delay(3000);
                            }
                        }
                    }
                    finally
                    {
                        LockRefreshItem(false);
                    }
                }
            }
            catch (Exception ex)
            {
                LogAnalyticsException(ex);
            }
        }

		private void adjustButtonOk()
		{
			btnOK.Visibility = adapter.GetCheckedItemIds().Count() > 0 ? ViewStates.Visible : ViewStates.Gone;
		}

		public void OnSportTypesReceived(Core.BL.Managers.BetsManager.GetSportsCompletedEventArgs res)
		{
			var activity = Activity as SlidingMenuActivity;

			Dictionary<long, SportType> rem;

			if (res.Error != null)
			{
				activity.ShowErrorDetails(Resource.String.str_servicefailed, res.Error);
				rem = new Dictionary<long, SportType>();
			}
			else
			{
				activity.HideErrorDetails();
				rem = res.Reply;

				// An empty list returned without an error still replaces the data, and the
				// empty-list message is shown.
				if (rem.Count < 1)
					activity.ShowErrorDetails(Resource.String.str_sportlistisempty, "");
			}

			adjustButtonOk();

			long[] selection = null;

			// Captures the checked ids before SetData so they can be reapplied to the new items;
			// after an error the list becomes empty.
			var curSelection = adapter.GetCheckedItemIds();

            if (curSelection != null)
				selection = curSelection;

			adapter.SetData(rem);

			adapter.SetCheckedItemIds(selection);

			adapter.NotifyDataSetChanged();
		}

		#endregion

		#region Handlers

		private void HandleAutoRefreshTimer(object sender, System.Timers.ElapsedEventArgs e)
		{
			Activity.RunOnUiThread(async () =>
			{
				// The counter grows even while the fragment is hidden, but only a visible fragment
				// refreshes. For example, with an interval of 30, the fetch runs on tick 31 and
				// the count restarts at 0.
				autorefreshProgress++;

				if (isVisible == false)
					return;

				AdjustAutorefreshProgress();

				if (autorefreshProgress > dataAutorefreshInterval)
				{
					autorefreshProgress = 0;

					Logging.Log("Autorefresh sport types");

					await getSportsTask();
				}
			});
		}

		private void OnButtonOKClick(object a, EventArgs q)
		{
			Logging.Log("Select button clicked");
			// Sends every checked id, so one or more sport types are passed.
			SportTypeSelected(adapter.GetCheckedItemIds());
		}

		private void OnItemClicked(object a, Android.Widget.AdapterView.ItemClickEventArgs q)
		{
			Logging.Log("Selected sport id={0}", q.Id);

			var data = new long[1];
			data[0] = q.Id;

			// A row click skips the checkboxes and reports just that row's id.
			SportTypeSelected(data);
		}

		private void OnAdapterSelectionChanged(object a)
		{
			// Keeps initSelection in step with the adapter, so the next OnResume reapplies the
			// latest choice.
			initSelection = adapter.GetCheckedItemIds();
			adjustButtonOk();
		}

        #endregion
    }
}
