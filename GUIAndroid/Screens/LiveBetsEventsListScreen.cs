/*
 * Shows live betting events for the chosen sports as an expandable list, one group per
 * championship with its events as children, and keeps it current from full fetches plus live
 * websocket deltas. refreshEvents fetches a full reply, and OnEventsReceived either adopts it as
 * the shared eventsOutput or merges it in, then rebuilds the adapter and re-expands every group
 * whose id is not in collapsedGroups. While the live socket is open, OnWsMessage applies deltas to
 * eventsOutput under listSemaphore; when it closes, the countdown driven by autorefreshTimer
 * triggers periodic refreshes instead. A one-second cart timer redraws the rows, and the cart menu
 * badge follows HybridCartManager.CartChanged between OnResume and OnStop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Preferences;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Core;
using Core.BL;
using Core.DL;
using Core.Utils;
using Core.BL.Managers;
using Environment = System.Environment;

namespace GUIAndroid.Screens
{
	/// <summary>
	/// Declaring these configuration changes makes Android keep this instance on rotation or
	/// keyboard changes, so list state stays in memory; the bundle handling in OnCreate covers
	/// other recreations.
	/// </summary>
	[Activity(ConfigurationChanges = ConfigChanges.KeyboardHidden | ConfigChanges.Orientation | ConfigChanges.ScreenSize, Label = "")]
	public class LiveBetsEventsListScreen : AutorefreshActivity
	{
        /// <summary>
        /// Raw menu and view ids matched in FindItem, FindViewById and OnOptionsItemSelected; if
        /// one does not match the inflated resources, FindItem returns null and the SetVisible
        /// calls on that item throw.
        /// </summary>
        const int CartMenuItemId = 2131493548;
        const int CollapseAllMenuItemId = 2131493552;
        const int ExpandAllMenuItemId = 2131493551;
        const int RefreshMenuItemId = 2131493547;
        const int FavouritesMenuItemId = 2131493546;
        const int CartBadgeId = 2131493113;
        const int CartActionLayoutId = 2130903257;
        const int CartIconId = 2131493324;
        const int CartIconDrawableId = 2130837860;
        const int SlidingMenuStringId = 2131231068;

        const long DataAutorefreshInterval = 300;

        /// <summary>
        /// Sport ids that filter the list; sent with every fetch and the websocket subscription,
        /// and saved across recreation.
        /// </summary>
        List<long> SportIds;
        /// <summary>
        /// Accumulated event model: the first error-free reply becomes it, and later replies and
        /// websocket deltas are merged into it. Null until then, so OnWsMessage drops messages that
        /// arrive earlier.
        /// </summary>
        SportTypePayloadCompletedEventArgs eventsOutput;

        IMenuItem cartMenuItem;
        IMenuItem collapseAllMenuItem;
        IMenuItem expandAllMenuItem;
        IMenuItem favouritesMenuItem;
		System.Timers.Timer cartAutorefreshTimer;
        LiveBetsChampionshipsExpandableListAdapter ExpandableListAdapter;
		ExpandableListView ExpandableListView;
        /// <summary>
        /// Championship ids the user collapsed, stored by id rather than position because group
        /// positions change whenever the adapter data is rebuilt.
        /// </summary>
        List<long> collapsedGroups;
        /// <summary>
        /// Count of one, so only one websocket delta at a time is merged into eventsOutput and
        /// pushed to the list.
        /// </summary>
        SemaphoreSlim listSemaphore;

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

			SetContentView(Resource.Layout.LC_Events);

            SetSlidingMenuView(Resource.Layout.Sliding_MenuLeftView);

			CreateSlidingMenu(SlidingMenuStringId);

			// After a restore, the sport ids and collapsed group ids come from the saved bundle.
			// The intent extra checked_sport_ids is read only on the first creation and must be present,
			// or ToList throws.
			if (bundle != null)
			{
				SportIds = bundle.GetLongArray("SportIds").ToList();
				collapsedGroups = bundle.GetLongArray("CollapsedIds").ToList();
			}
			else
			{
				SportIds = this.Intent.GetLongArrayExtra(GetString(Resource.String.checked_sport_ids)).ToList();
				collapsedGroups = new List<long>();
			}

			ExpandableListAdapter = new LiveBetsChampionshipsExpandableListAdapter(this, new Dictionary<long, Championship>());
			// autorefreshTimer belongs to the base activity; this handler turns its ticks into the
			// refresh countdown.
			autorefreshTimer.Elapsed += HandleAutorefreshTimerElapsed;
			cartAutorefreshTimer = new System.Timers.Timer();
			cartAutorefreshTimer.Elapsed += HandleCartAutoRefreshTimerElapsed;

            // Interval of 1000 ms; the timer only starts running once OnResume enables it.
            cartAutorefreshTimer.Interval = 1000;
            listSemaphore = new SemaphoreSlim(1);
            SetSupportProgress(autorefreshProgress);

            ExpandableListView = FindViewById<ExpandableListView>(Resource.Id.ExpandableListView);
			ExpandableListView.ChildClick += ExpandableListView_ChildClick;
			ExpandableListView.GroupCollapse += ExpandableListView_GroupCollapse;
			AdjustGroupIndicatorPosition(ExpandableListView);
			ExpandableListView.SetAdapter(ExpandableListAdapter);
		}

		/// <summary>
		/// Keys must match those read in OnCreate, or a restored activity throws on the missing
		/// arrays.
		/// </summary>
		protected override void OnSaveInstanceState(Bundle outState)
		{
			base.OnSaveInstanceState(outState);
			outState.PutLongArray("SportIds", SportIds.ToArray());
			outState.PutLongArray("CollapsedIds", collapsedGroups.ToArray());
		}

        /// <summary>
        /// Unsubscribing before subscribing keeps repeated resumes from registering the cart
        /// handler twice; the direct call syncs the badge with changes made while stopped.
        /// </summary>
        protected async override void OnResume()
        {
            base.OnResume();
            SetAnalyticsScreen("Events_list");
			cartAutorefreshTimer.Enabled = true;
			HybridCartManager.CartChanged -= Face_OnCartChanged;
			HybridCartManager.CartChanged += Face_OnCartChanged;
            Face_OnCartChanged();
            // The preference is stored as a string with default "90"; it is the number of
            // countdown ticks before an automatic refresh, and a non-numeric value makes int.Parse
            // throw.
            dataAutorefreshInterval = int.Parse(PreferenceManager.GetDefaultSharedPreferences(this).GetString("prl_dataautorefresh", "90"));
			await refreshEvents();
        }

        /// <summary>
        /// Pull-to-refresh handler: it only fetches when the refresher is clickable, but always
        /// clears the spinner.
        /// </summary>
        protected override async void HandleRefresh(Object sender, EventArgs e)
        {
			if (refresher.Clickable)
				await refreshEvents();
			refresher.Refreshing = false;
        }

        protected override void CloseWebsocket()
        {
            BaseSource.CloseWebSocket(WebSocketType.LiveBets);
        }

        protected override void InitializeWebsocket()
        {
			// Subscribes the LiveBets socket for the current SportIds, so a changed filter needs a
			// new subscription.
			BaseSource.InitializeWebSocket(WebSocketType.LiveBets, null, SportIds.ToArray());
        }

        /// <summary>
        /// Stops the cart timer and cart subscription; the autorefresh countdown is not touched
        /// here.
        /// </summary>
        protected override void OnStop()
        {
            base.OnStop();

            cartAutorefreshTimer.Enabled = false;
            HybridCartManager.CartChanged -= Face_OnCartChanged;
        }

		/// <summary>
		/// Only LiveBets socket events matter here, and the handlers touch views, so they are
		/// posted to the UI thread.
		/// </summary>
		protected override void OnWsClosed(object sender, WebSocketType args)
		{
			if (args == WebSocketType.LiveBets)
				RunOnUiThread(OnWebsocketClosedUiHandler);
		}

		protected override void OnWsEstabilished(object sender, WebSocketType args)
		{
			if (args == WebSocketType.LiveBets)
				RunOnUiThread(OnWebsocketEstabilishedUiHandler);
		}

		/// <summary>
		/// All work runs on the UI thread. Messages with errors, from other socket types, or before
		/// a baseline exists are ignored. The delta is merged first, then OnEventsReceived is
		/// called with IsWebsocketData true so it does not merge again; the finally releases the
		/// semaphore even when merging throws.
		/// </summary>
		protected override void OnWsMessage(BetsManager.WebSocketMessageReceivedEventArgs args)
		{
            RunOnUiThread(async () =>
            {
                if (args.Error != null || args.WebSocketMessageArgs.SocketType != global::Core.DL.WebSocketType.LiveBets || eventsOutput == null)
                    return;

                try
                {
                    await listSemaphore.WaitAsync();

                    await eventsOutput.ApplyWebSocketChanges(args);
                    await OnEventsReceived(eventsOutput, true);
                }
                finally
                {
                    listSemaphore.Release();
                }
            });
		}

        void OnWebsocketClosedUiHandler()
        {
            StartAutorefreshCountdown();
        }

        /// <summary>
        /// A full snapshot is fetched first so deltas apply to current data; then the countdown
        /// stops and the indeterminate progress bar marks live mode.
        /// </summary>
        async void OnWebsocketEstabilishedUiHandler()
        {
            await refreshEvents();
            autorefreshTimer.Stop();
            SetSupportProgressBarIndeterminate(true);
            SetSupportProgressBarIndeterminateVisibility(true);
        }

        /// <summary>
        /// On error it shows a retry prompt and keeps the old data. Otherwise the first reply
        /// becomes the baseline and hooks GetChangesNeededEvent, later fetched replies are merged,
        /// and websocket calls reuse the already merged eventsOutput.
        /// </summary>
        public async Task OnEventsReceived(SportTypePayloadCompletedEventArgs reply, bool IsWebsocketData = false)
        {
            if (reply.Error != null)
            {
                ShowErrorDetails(Resource.String.NoConnection, reply.Error, async () => await refreshEvents());
				return;
            }

			HideErrorDetails();

            if (eventsOutput == null)
            {
                eventsOutput = reply;
                eventsOutput.GetChangesNeededEvent += EventsOutput_GetChangesNeeded;
            }
            else if (!IsWebsocketData)
            {
                await eventsOutput.ApplyChanges(reply, null, false);
            }

			// Only sports in SportIds are kept, and their championships are flattened into one
			// dictionary keyed by championship Id. For example, sport 1 with championships 10 and
			// 11 plus sport 2 with championship 20 gives three groups; a championship Id repeated
			// across sports makes ToDictionary throw.
			var items = eventsOutput.NewOrModifiedItems.Where(x => SportIds.Contains(x.Key))
																								 .SelectMany(x => x.Value.Championships.Values)
																								 .ToDictionary(x => x.Id);

			ExpandableListAdapter.SetData(items);
			ExpandableListAdapter.NotifyDataSetChanged();

			// SetData rebuilds the groups, so each one not recorded as collapsed is expanded
			// again.
			for (var i = 0; i < ExpandableListAdapter.GroupCount; i++)
			{
                if (!collapsedGroups.Contains(ExpandableListAdapter.GetGroupId(i)))
					ExpandableListView.ExpandGroup(i);
			}

            if (items.Count < 1)
            {
                ShowHint(Resource.String.LiveBetsEventsListScreenNoLiveBets);
            }
            else
            {
                HideHint();
            }
        }

        /// <summary>
        /// async void bridge from the model's event to OnSnapshotNeeded; exceptions there are
        /// caught inside it.
        /// </summary>
        async void EventsOutput_GetChangesNeeded(long ModifyDate)
        {
            await OnSnapshotNeeded(ModifyDate);
        }

        /// <summary>
        /// Refetches the full list for SportIds without cancellation and hands it to
        /// OnEventsReceived on the UI thread as a normal reply, so it is merged into eventsOutput.
        /// Exceptions are caught, wrapped in a CallError with message and stack trace, and not
        /// rethrown.
        /// </summary>
        protected async Task OnSnapshotNeeded(long ModifyDate)
        {
            try
            {
                var reply = await BetsManager.GetLiveEventsBySportTaskAsync(CancellationToken.None, SportIds.ToArray(), LanguageMapper.CurrentLanguage);
                RunOnUiThread(async () => await OnEventsReceived(reply, false));
            }
            catch (Exception ex)
            {
                new CallError(CallError.ErrorTypes.BL, 0L, "OnSnapshotNeeded", ex.Message + Environment.NewLine + ex.StackTrace, null, null);
            }
        }

        /// <summary>
        /// Returns without fetching when ClearAsyncOperations returns true. Each call registers its
        /// own CancellationTokenSource in ctsList and removes it only if it was not cancelled.
        /// </summary>
        public async Task refreshEvents() 
        {
			if (ClearAsyncOperations())
				return;
		        CancellationTokenSource cts = new CancellationTokenSource();
                ctsList.Add(cts);
                StopAutorefreshCountdown();
                var t = cts.Token;
                AdjustRefreshMenuItem();
                try
                {
                    var reply = await BetsManager.GetLiveEventsBySportTaskAsync(t, SportIds.ToArray(), 0L, LanguageMapper.CurrentLanguage);
                    HideLoading();

                    if (!t.IsCancellationRequested)
                        ctsList.Remove(cts);

                    AdjustRefreshMenuItem();

                    // If the activity is no longer visible the reply is dropped; the finally still
                    // unlocks the refresh item.
                    if (!this.isVisible)
                        return;

                    if (!t.IsCancellationRequested)
                    {
                        // When eventsOutput already exists the reply is merged here, and
                        // OnEventsReceived is told not to merge it again.
                        if (eventsOutput != null)
                            await eventsOutput.ApplyChanges(reply, null, false);

                        await OnEventsReceived(reply, eventsOutput != null);
                    }

                    ToggleWebsocketIfNecesary();

                    refresher.Refreshing = false;

                    // After an error-free fetch the refresh item stays locked for three seconds to
                    // space out manual refreshes; the finally unlocks it even if the fetch throws.
                    if (reply.Error == null)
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

		/// <summary>
		/// Resolves the tapped championship and event by the adapter's ids rather than positions,
		/// then passes the event binary-serialized in the intent extra to the values screen.
		/// </summary>
		void ExpandableListView_ChildClick(object sender, ExpandableListView.ChildClickEventArgs args)
		{
			var championship = eventsOutput.NewOrModifiedItems.Values.SelectMany(x => x.Championships.Values).FirstOrDefault(c => c.Id == ExpandableListAdapter.GetGroupId(args.GroupPosition));
            if (championship != null)
            {
                var sportEvent = championship.Events.Values.Where(e => e.Id == ExpandableListAdapter.GetChildId(args.GroupPosition, args.ChildPosition)).FirstOrDefault();
                if (sportEvent != null)
                {
                    var intent = new Intent(this, typeof(LiveBetsEventValuesScreen));
                    intent.PutExtra(LiveBetsEventValuesScreen.EXRTA_EVENT, Serializer.BinarySerializeObject(sportEvent));
                    StartActivity(intent);
                    OverridePendingTransition(Resource.Animation.anim_slide_in_up, Resource.Animation.anim_slide_out_down);
                }
            }
		}

        /// <summary>
        /// The cart item gets a custom action view, so its taps go to CartActionView_Click instead
        /// of OnOptionsItemSelected. The cart sync runs here because cartMenuItem was null until
        /// now.
        /// </summary>
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.overflow, menu);
            refreshMenuItem = menu.FindItem(RefreshMenuItemId);
            favouritesMenuItem = menu.FindItem(FavouritesMenuItemId);
            favouritesMenuItem.SetVisible(false);
            expandAllMenuItem = menu.FindItem(ExpandAllMenuItemId);
            collapseAllMenuItem = menu.FindItem(CollapseAllMenuItemId);
            cartMenuItem = menu.FindItem(CartMenuItemId);
			cartMenuItem.SetActionView(CartActionLayoutId);
            var cartActionView = (RelativeLayout)cartMenuItem.ActionView;
			cartActionView.FindViewById<ImageView>(CartIconId).SetImageResource(CartIconDrawableId);
			cartActionView.Click += CartActionView_Click;
            Face_OnCartChanged();
            AdjustRefreshMenuItem();
            return base.OnCreateOptionsMenu(menu);
        }
        
		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			switch (item.ItemId)
			{
                case RefreshMenuItemId:
					RunOnUiThread(ReloadEvents);
                    return true;

                case FavouritesMenuItemId:
                    Android.Widget.Toast.MakeText(this, "Favourites coming soon..", ToastLength.Long).Show();

                    return true;

                // Clearing the collapsed ids makes later data rebuilds keep every group expanded
                // too.
                case ExpandAllMenuItemId:
                    Core.Logging.Log("Expand all menu item clicked");
                    collapsedGroups.Clear();
					for (var i = 0; i < ExpandableListAdapter.GroupCount; i++)
					{
                        ExpandableListView.ExpandGroup(i);
					}
					return true;

				// Records every current group id so rebuilds keep them collapsed; the
				// GroupCollapse events raised by CollapseGroup find each id already present and
				// add nothing.
				case CollapseAllMenuItemId:
                    Core.Logging.Log("Collapse all menu item clicked");
                    collapsedGroups.Clear();
					for (var i = 0; i < ExpandableListAdapter.GroupCount; i++)
					{
                            collapsedGroups.Add(ExpandableListAdapter.GetGroupId(i));
						ExpandableListView.CollapseGroup(i);
					}
					return true;

				default:
					return base.OnOptionsItemSelected(item);
			}
		}

        async void ReloadEvents()
        {
            await refreshEvents();
        }

		/// <summary>
		/// Stores the collapsed group's id once, so the next data rebuild leaves it collapsed.
		/// </summary>
		void ExpandableListView_GroupCollapse(object sender, ExpandableListView.GroupCollapseEventArgs args)
		{
			var id = ExpandableListAdapter.GetGroupId(args.GroupPosition);

			if (!collapsedGroups.Contains(id))
				collapsedGroups.Add(id);
		}

		/// <summary>
		/// While the drawer is open the action items are hidden; cart and refresh are null-checked
		/// because the menu may not be inflated yet.
		/// </summary>
		protected override void OnDrawerOpened(object sender, ActionBarDrawerEventArgs e)
		{
			base.OnDrawerOpened(sender, e);
			if (cartMenuItem != null)
				cartMenuItem.SetVisible(false);
			expandAllMenuItem.SetVisible(false);
			collapseAllMenuItem.SetVisible(false);
			if (refreshMenuItem!= null)
				refreshMenuItem.SetVisible(false);

		}

		/// <summary>
		/// The cart item's visibility is recomputed from the cart and login state instead of being
		/// forced visible.
		/// </summary>
		protected override void OnDrawerClosed(object sender, ActionBarDrawerEventArgs e)
		{
			base.OnDrawerClosed(sender, e);
            collapseAllMenuItem.SetVisible(true);
            expandAllMenuItem.SetVisible(true);
            Face_OnCartChanged();
            if (refreshMenuItem!= null)
				refreshMenuItem.SetVisible(true);
		}

        /// <summary>
        /// Does nothing until the menu exists; posting to the UI thread lets it be called from any
        /// thread.
        /// </summary>
        private void Face_OnCartChanged()
        {
			if (cartMenuItem != null)
				RunOnUiThread(ToggleCartMenuVisibility);
        }

        /// <summary>
        /// A null cart or item list leaves the badge text null, and GetValueOrDefault turns the
        /// count into 0, so the item hides. It shows only with at least one item and an authorized
        /// user.
        /// </summary>
        private void ToggleCartMenuVisibility()
        {
            var cartActionView = ((RelativeLayout)cartMenuItem.ActionView);
            var cartBadge = cartActionView.FindViewById<TextView>(CartBadgeId);
            cartBadge.Text = HybridCartManager.CurrentCart?.Items?.Count.ToString();

            var itemCount = HybridCartManager.CurrentCart?.Items?.Count;
            var hasCartItems = itemCount.GetValueOrDefault() > 0;
            cartMenuItem.SetVisible(hasCartItems && AuthorizationManager.IsAuthorized);
        }

        void CartActionView_Click(object sender, EventArgs e)
        {
            StartActivity(typeof(CartEditCheckout));
            OverridePendingTransition(Resource.Animation.anim_slide_in_up, Resource.Animation.anim_slide_out_down);
        }

        /// <summary>
        /// System.Timers events fire off the UI thread, so the handler hops to it before touching
        /// views.
        /// </summary>
        void HandleAutorefreshTimerElapsed(object sender, System.Timers.ElapsedEventArgs args)
        {
            RunOnUiThread(AutorefreshTimer_Elapsed);
        }

        /// <summary>
        /// Each tick adds one to autorefreshProgress, even while hidden. The progress bar uses a 0
        /// to 10000 scale: with an interval of 90, after 45 ticks it is 10000 * 45 / 90 = 5000. The
        /// refresh fires once progress exceeds the interval, on tick 91, and the count restarts
        /// from 0.
        /// </summary>
        async void AutorefreshTimer_Elapsed()
        {
            autorefreshProgress++;

            if (!this.isVisible)
                return;

            SetSupportProgress(10000 * autorefreshProgress / dataAutorefreshInterval);

            if (autorefreshProgress > dataAutorefreshInterval)
            {
                autorefreshProgress = 0;
                await refreshEvents();
            }
        }

        void HandleCartAutoRefreshTimerElapsed(object sender, System.Timers.ElapsedEventArgs args)
        {
            RunOnUiThread(cartAutorefreshTimer_Elapsed);
        }

        /// <summary>
        /// Redraws the visible rows every second while the screen is visible, without reloading
        /// data.
        /// </summary>
        void cartAutorefreshTimer_Elapsed()
        {
            if (this.isVisible)
                ExpandableListView.InvalidateViews();
		}
    }
}
