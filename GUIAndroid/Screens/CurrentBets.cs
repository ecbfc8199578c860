/*
 * Android screen that shows the signed-in user's current bets as an expandable list, one page at a
 * time. OnResume, the refresh menu item, pull-to-refresh and the pagination control all lead into
 * GetCurrentBets. GetCurrentBets fetches PAGE_SIZE items for pageIndex, fills the adapter and
 * rebuilds the pagination control from the total item count. pageIndex is the shared state: page
 * clicks change it, and it is carried across activity recreation through the saved instance
 * bundle. The menu items looked up in OnCreateOptionsMenu are hidden while the sliding drawer is
 * open and shown again when it closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using Core.BL;
using Core.BL.Managers;
using Core.DL;

using GUIAndroid.Adapters;

using MonoDroid.Pagination;

using XamDroid.ExpandableRecyclerView;

namespace GUIAndroid.Screens
{
	[Activity (Label = "", ConfigurationChanges = Android.Content.PM.ConfigChanges.KeyboardHidden | Android.Content.PM.ConfigChanges.ScreenSize | Android.Content.PM.ConfigChanges.Orientation)]
	public class CurrentBets : AuthorizationRequiredActivity
	{
		/// <summary>
		/// Number of bets asked for per request; the same value divides the total count to get the
		/// page count.
		/// </summary>
		const int PAGE_SIZE = 64;
		
		CommonBetsAdapter commonBetsAdapter = null;
		ExpandableListView commonBetsList = null;

		IMenuItem collapseMenuItem = null;
		IMenuItem expandMenuItem = null;
				
		/// <summary>
		/// Items of the last successful load, used by collapse all and expand all to know how many
		/// groups to walk; null until the first successful load.
		/// </summary>
		Dictionary<long, CommonBet> currentDictionary = null;

		PaginationView pagination;

		/// <summary>
		/// Page passed to the server request; starts at 1 and is restored from the bundle when the
		/// activity is recreated.
		/// </summary>
		int pageIndex = 1;
		
		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);
			
            if (bundle != null) pageIndex = bundle.GetInt ("PageIndex");

			SetSupportProgressBarVisibility (false);

			// The adapter starts with an empty dictionary and is filled only by GetCurrentBets.
			commonBetsAdapter = new CommonBetsAdapter (this, new Dictionary<long, CommonBet> ());
            SetContentView (Resource.Layout.CurrentBets);
			commonBetsList = FindViewById <ExpandableListView> (Resource.Id.CommonBetsRecyclerView);

            CreateSlidingMenu(Resource.String.txt_CurrentBets_Header);
            pagination = FindViewById<PaginationView>(Resource.Id.CurrentBetsPagination);
            pagination.PageClicked += Paging_OnPageClicked;

            SetSlidingMenuView(Resource.Layout.sliding_menu_my_account_screen);
            commonBetsList.SetAdapter(commonBetsAdapter);
        }

		protected override void OnSaveInstanceState (Bundle outState)
		{
			base.OnSaveInstanceState (outState);
			outState.PutInt ("PageIndex", pageIndex);
		}
		
		async Task GetCurrentBets (bool isForceRefresh = false)
		{
			try
			{
				// When ClearAsyncOperations returns true, the load stops before any new token
				// source is created or registered.
				if (ClearAsyncOperations ()) return;

				var cancellationTokenSource = new System.Threading.CancellationTokenSource ();
				var cancellationToken = cancellationTokenSource.Token;

				// The source is added to ctsList before AdjustRefreshMenuItem runs, and it is
				// removed after the request only if no cancellation was requested.
				ctsList.Add (cancellationTokenSource);
				AdjustRefreshMenuItem ();
					
				try
				{
					ShowLoading ();

					if (isForceRefresh)
					{
						// On a forced load (refresh item or a change of page) the old rows are
						// cleared first, so the previous page is not shown while the request runs.
						commonBetsAdapter.SetData (new Dictionary<long, CommonBet> ());
						commonBetsAdapter.NotifyDataSetChanged ();
					}

					var result = await OperationsManager.GetCurrentBetsTaskAsync (cancellationToken, pageIndex, PAGE_SIZE, 0, LanguageMapper.CurrentLanguage);
					HideLoading ();
					
					if (!cancellationToken.IsCancellationRequested) ctsList.Remove (cancellationTokenSource);
					
					AdjustRefreshMenuItem ();

					if (result.Error == null)
					{
						// Page count is the ceiling of total divided by PAGE_SIZE; for example,
						// 130 items gives ceil(130 / 64.0) = ceil(2.03) = 3 pages. This runs
						// before the visibility check.
						pagination.Init ((int)Math.Ceiling(result.TotalItemsCount / (double)PAGE_SIZE), this.pageIndex);
					}

					// Everything below updates views, so it is skipped when isVisible is false.
					if (!isVisible) return;

					if (result.Error != null)
					{
						if (!cancellationToken.IsCancellationRequested)
						{
							// The retry callback runs the same load again with the same
							// isForceRefresh value.
							ShowErrorDetails(Resource.String.network_error_check_internet_connection, result.Error, async delegate () { await GetCurrentBets (isForceRefresh); });
						}
					}
					else
					{
						HideErrorDetails ();

						if (result.Items.Count < 1)
						{
							ShowHint (Resource.String.no_events_found_short);
						}
						else
						{
							HideHint ();
						}
						
						currentDictionary = result.Items;

						commonBetsAdapter.SetData(result.Items);
						commonBetsAdapter.NotifyDataSetChanged();

						// Scrolls back to the top in a way that depends on the API level: below 8
						// SetSelectionFromTop, from 8 to 10 SmoothScrollToPosition, and 11 or
						// higher SmoothScrollToPositionFromTop.
						if ((int)Android.OS.Build.VERSION.SdkInt < 11)
						{
							if ((int)Android.OS.Build.VERSION.SdkInt >= 8) commonBetsList.SmoothScrollToPosition(0);
							else commonBetsList.SetSelectionFromTop(0, 0);
						}
						else
						{
							commonBetsList.SmoothScrollToPositionFromTop(0, 0);
						}
						
					}

					refresher.Refreshing = false;

					// After a successful load the refresh item stays locked for 3 seconds; the
					// finally block unlocks it on the error and exception paths too.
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
				
				cancellationTokenSource = null;
				cancellationToken = default(System.Threading.CancellationToken);
			}
			catch (Exception ex)
			{
				// Exceptions are logged and not rethrown, because the callers are async void
				// handlers.
				LogAnalyticsException (ex);
			}
		}

		public override bool OnCreateOptionsMenu(IMenu menu)
		{
			MenuInflater.Inflate (Resource.Menu.personal_cabinet_current_bets, menu);

			collapseMenuItem = menu.FindItem (Resource.Id.collapse_all);
			expandMenuItem = menu.FindItem (Resource.Id.expand_all);
			
			refreshMenuItem = menu.FindItem (Resource.Id.refresh_item);
						
			AdjustRefreshMenuItem ();

			return base.OnCreateOptionsMenu(menu);
		}

		public override bool OnOptionsItemSelected (IMenuItem item)
		{
			int itemId = item.ItemId;
			
			switch (itemId)
			{
				case Resource.Id.collapse_all:
				{					
					if (currentDictionary != null)
					{
						// Collapses one group index for each entry of the last loaded page, from 0
						// up to Count - 1.
						for (int i = 0; i < currentDictionary.Count; i++)
						{
							commonBetsList.CollapseGroup (i);
						}
					}

					return true;
				}
				case Resource.Id.expand_all:
				{
					if (currentDictionary != null)
					{
						for (int i = 0; i < currentDictionary.Count; i++)
						{
							commonBetsList.ExpandGroup (i);
						}
					}
					
					return true;
				}
				case Resource.Id.refresh_item:
				{
					RunOnUiThread (async delegate ()
					{
						await GetCurrentBets (true);
					});
					
					return true;
				}
				case Android.Resource.Id.Home:
				default:
				{
					return base.OnOptionsItemSelected (item);
				}
			}
		}
		
		protected override async void OnResume ()
		{
			base.OnResume ();

			SetAnalyticsScreen ("");
			HighlightItem (MenuItemId.CurrentBets);

			if (AuthorizationManager.IsAuthorized)
			{
				await GetCurrentBets (false);
			}
		}
		
		protected override async void HandleRefresh (object sender, System.EventArgs e)
		{
			// A load starts only when refresher.Clickable is false, but the spinner is stopped in
			// both cases.
			if (!refresher.Clickable)
			{
				await GetCurrentBets (false);
			}

			refresher.Refreshing = false;
		}
		
		protected override void OnPause ()
		{
			base.OnPause ();
		}


		protected override void OnDrawerOpened (Object sender, ActionBarDrawerEventArgs e)
		{
			base.OnDrawerOpened (sender, e);
			
			// These fields stay null until OnCreateOptionsMenu has run.
			expandMenuItem.SetVisible (false);
			collapseMenuItem.SetVisible (false);
			
			refreshMenuItem.SetVisible(false);
		}
		
		protected override void OnDrawerClosed(Object sender, ActionBarDrawerEventArgs e)
		{
			base.OnDrawerClosed (sender, e);
			
			expandMenuItem.SetVisible (true);
			collapseMenuItem.SetVisible (true);

			refreshMenuItem.SetVisible (true);
		}

        async void Paging_OnPageClicked(object sender, int page)
        {
            // Clicking a different page forces a load that clears the list first; clicking the
            // current page reloads it without clearing.
            bool isPageChanged = pageIndex != page;
            pageIndex = page;
            await GetCurrentBets(isPageChanged);
        }
    }
}
