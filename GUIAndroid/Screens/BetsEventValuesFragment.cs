/*
 * Shows one sport event's details and its coefficients as an expandable list, and lets an
 * authorized user add a coefficient to the hybrid cart. The event arrives serialized in the
 * fragment arguments or saved state, and OnCreateView reads its sport and championship ids.
 * OnResume then draws it from memory or from a short-lived cache, or calls refreshEvents to
 * download it again. Downloaded results go through OnEventsReceived into initCoeffs, which marks
 * coefficient changes against the previous copy, rebuilds the list and applies the host activity's
 * visual group filter. The cart counter follows HybridCartManager.CartChanged between OnResume and
 * OnPause.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Core.BL;
using Core.BL.Managers;
using Core.DL;
using static Core.DAL.HybridCartManager;
using XamDroid.ExpandableRecyclerView;
using Core.BL.HybridCart;
using GUIAndroid;

namespace GUIAndroid.Screens
{
	public class BetsEventValuesFragment : RefreshableFragment
	{
		public const string EXTRA_EVENT = "EVENT";

		const long UPDATE_INTERVAL = 5 * 60; // 5 mins

		SportEvent _sportEvent;
		DateTime? sportEvent_cachedOn;
		List<IParentObject> _data;
		RecyclerView _list;
		RecyclerView.LayoutManager _layoutManager;
		CoefficientsExpandableAdapter _adapter;

		ImageButton statButton;

		long selectedChampId, selectedSportId, selectedEventId;

		IMenuItem shareMenuItem, newShareMenuItem;

		System.Threading.CancellationTokenSource cts;

		RelativeLayout loadingOverlay;

		private bool firstUnroll;

		/// <summary>
		/// The event is binary-serialized into the Arguments bundle under EXTRA_EVENT, so
		/// OnCreateView can rebuild it after the fragment is recreated.
		/// </summary>
		public static BetsEventValuesFragment NewInstance(SportEvent sportEvent)
		{
			var fragment = new BetsEventValuesFragment()
			{
				Arguments = new Bundle()
			};

			fragment.Arguments.PutByteArray(EXTRA_EVENT, Core.Serializer.BinarySerializeObject(sportEvent));

			return fragment;
		}

		public override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);

			HasOptionsMenu = true;
		}

		/// <summary>
		/// A refresh runs only while the refresher is not clickable, but the spinner is reset in
		/// every case.
		/// </summary>
		protected override async void HandleRefresh(object sender, EventArgs e)
		{
			if (!refresher.Clickable)
				await refreshEvents ();
			refresher.Refreshing = false;
		}

		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var view = inflater.Inflate(Resource.Layout.BetsEventValues, container, false);

			// Saved state wins over Arguments, but OnSaveInstanceState may have skipped an
			// oversized event, so a missing byte array leaves _sportEvent as it was.
			if (savedInstanceState != null)
			{
				var b = savedInstanceState.GetByteArray(EXTRA_EVENT);
                if (b != null)
                    _sportEvent = Core.Serializer.BinaryDeserializeObject<SportEvent>(b);
			}
			else if (_sportEvent == null)
				_sportEvent = Core.Serializer.BinaryDeserializeObject<SportEvent>(Arguments.GetByteArray(EXTRA_EVENT));

			statButton = view.FindViewById<ImageButton>(Resource.Id.ButtonStat);
			statButton.Visibility = _sportEvent != null && !string.IsNullOrEmpty(_sportEvent.StatLink) ? ViewStates.Visible : ViewStates.Gone;

			// The event's parent is its championship and the grandparent its sport; these ids
			// drive the icon, the colour and later lookups.
			this.selectedEventId = _sportEvent.Id;
			var idStr = _sportEvent.Parent.Parent.Id;
			this.selectedSportId = idStr;
			view.FindViewById<TextView>(Resource.Id.TextSportType).Text = _sportEvent.Parent.Name;
			this.statButton.Click += this.goStat;
			this.selectedChampId = _sportEvent.Parent.Id;

			var sportIcon = view.FindViewById<ImageView>(Resource.Id.ImageViewSportIcon);
			try
			{
				// Looks up a drawable named from the sport id, e.g. sport id 12 gives "sport12"; a
				// result of 0 means no such drawable, so sport3 is used instead.
				int resourceId = Resources.GetIdentifier(string.Format("sport{0}", selectedSportId), "drawable", Activity.PackageName);

				if (resourceId > 0)
					sportIcon.SetImageResource(resourceId);
				else
					sportIcon.SetImageResource(Resource.Drawable.sport3);
			}
			finally
			{
				sportIcon?.Dispose();
			}

			var imageLayout = view.FindViewById<LinearLayout>(Resource.Id.LayoutLeftBorder);
			if (SportTypeColors.Color.ContainsKey(selectedSportId))
			{
				// The colour value is written as six hex digits, e.g. 0xFF8800 becomes "#FF8800",
				// which ParseColor accepts.
				var hexColor = "#" + SportTypeColors.Color[selectedSportId].ToString("X6");
				imageLayout.SetBackgroundColor(Android.Graphics.Color.ParseColor(hexColor));
			}

			loadingOverlay = view.FindViewById<RelativeLayout>(Resource.Id.LayoutLoadingOverlayBetsEvent);

			_list = view.FindViewById<RecyclerView>(Resource.Id.ExpandableBetsEventValuesFragmentList);
			_data = new List<IParentObject> ();

			_layoutManager = new LinearLayoutManager(Context);
			_list.SetLayoutManager(_layoutManager);
			_adapter = new CoefficientsExpandableAdapter(Context, _data);
			_adapter.CoefficientClicked += OnCoefficientClicked;

			_list.SetAdapter(_adapter);

			// The first non-empty list built by initCoeffs is shown fully expanded; later rebuilds
			// keep the user's expansion.
			firstUnroll = true;

			return view;
		}

		/// <summary>
		/// Adds the tapped coefficient to the cart; silently ignored when the fragment is detached
		/// or the user is not authorized.
		/// </summary>
		protected async void OnCoefficientClicked(object sender, BetCoefficient coeff)
		{
			if (!IsAdded)
				return;

			var isAutorized = AuthorizationManager.IsAuthorized;
			if (!isAutorized)
				return;

			// Only the latest tap's outcome is reported: cancelling the earlier source makes that
			// earlier call return at its cancellation check.
			if (cts != null) {
				cts.Cancel ();
				cts = null;
			}

			long linkId = 0;

			var coeffName = string.Join("\n", BetsManager.GetSymbolicRepresentation(coeff));
			cts = new System.Threading.CancellationTokenSource ();
			var token = cts.Token;

			var progress = ProgressDialog.Show(Activity, GetString(0x7f0800c2), GetString(0x7f0801c0), true);

			// The request is sent with CancellationToken.None, so the bet is added even when cts
			// is cancelled (a newer tap, or the screen stopped); then only its outcome is dropped.
			var result = await CartManager.HybridCartAddItemTaskAsync(CancellationToken.None, coeff, linkId, LanguageMapper.CurrentLanguage);
			if (token.IsCancellationRequested)
			{
				progress?.Dismiss();
				return;
			}

			// Status 0 counts as success and shows a snackbar whose action opens the cart; any
			// other status shows the server's message, while a call error offers a retry that runs
			// this method again with the same coefficient.
			if (result.Error == null)
			{
				if (result.Reply.Status == 0)
				{
					Snackbar
						.Make(this.View, string.Format(GetString(0x7f0800ac), coeffName, coeff.Value), Snackbar.LengthLong)
						.SetAction(GetString(0x7f0800ad), view => OnCartClicked(view, null))
						.Show();
				}
				else
				{
					var activity = Activity as SlidingMenuActivity;
                    if (activity != null)
                        activity.ShowErrorDetails(0x7f0800ba, result.Reply.Message);
				}
			}
			else
			{
				var activity = Activity as SlidingMenuActivity;
                if (activity != null)
				    activity.ShowErrorDetails(0x7f0800ba, result.Error, () => OnCoefficientClicked(sender, coeff));
			}

			progress?.Dismiss();
		}

		/// <summary>
		/// Writes the event to the cache under "last_sport_event" only when sportEvent_cachedOn
		/// holds a time; errors are logged, not thrown.
		/// </summary>
		private async Task saveCachedEvent ()
		{
			try
			{
				if (sportEvent_cachedOn.HasValue)
					await CachingManager.PutData(_sportEvent, "last_sport_event", sportEvent_cachedOn.Value);
			}
			catch (Exception exc)
			{
				LogAnalyticsException (exc);
			}
		}

		/// <summary>
		/// Reads the cached event only if it is no older than UPDATE_INTERVAL (300 seconds); on
		/// failure or a stale entry _sportEvent stays null.
		/// </summary>
		private async Task loadCachedEvent ()
		{
			_sportEvent = null;

			try
			{
				_sportEvent = await CachingManager.GetData<SportEvent>("last_sport_event", DateTime.UtcNow.AddSeconds(-UPDATE_INTERVAL));
			}
			catch (Exception exc)
			{
				LogAnalyticsException (exc);
			}

			sportEvent_cachedOn = null;
		}

		public override void OnSaveInstanceState (Bundle outState)
		{
			base.OnSaveInstanceState (outState);

			if (_sportEvent != null)
			{
				var serializedEvent = Core.Serializer.BinarySerializeObject(_sportEvent);

				// Events at or above MAX_BUNDLE_SIZE are not stored, because an oversized bundle
				// can fail when the state is saved.
				if (serializedEvent.Length < AndroidUtils.MAX_BUNDLE_SIZE)
					outState.PutByteArray (EXTRA_EVENT, serializedEvent);
			}
		}

		/// <summary>
		/// Fills the header views; does nothing if the fragment's view does not exist yet.
		/// </summary>
		private void InitEvent (SportEvent a)
		{
			if (View != null)
			{
				var textTeam1 = View.FindViewById<TextView>(Resource.Id.TextTeam1);
				// Events without a home side show their name in the first line, and the second
				// line is hidden when there is no away side.
				if (!string.IsNullOrWhiteSpace(a.Home))
					textTeam1.Text = a.Home;
				else
					textTeam1.Text = a.Name;
				var textTeam2 = View.FindViewById<TextView>(Resource.Id.TextTeam2);
				var isNullOrWhiteSpace = string.IsNullOrWhiteSpace(a.Away);
				if (isNullOrWhiteSpace)
					textTeam2.Visibility = ViewStates.Gone;
				else
				{
					textTeam2.Text = a.Away;
					textTeam2.Visibility = ViewStates.Visible;
				}
				statButton.Visibility = string.IsNullOrEmpty(a.StatLink) ? ViewStates.Gone : ViewStates.Visible;

				var text = View.FindViewById<TextView>(Resource.Id.TextAdditionalInfo1);
				// Day and month are zero-padded and joined by the current culture's date
				// separator, e.g. day 7 and month 3 with "/" give "07/03/" followed by the
				// four-digit year.
				text.Text = string.Format("{0}{1}{2}{3}{4}",
					a.BeginTime.Day.ToString("00"), DateTimeFormatInfo.CurrentInfo.DateSeparator,
					a.BeginTime.Month.ToString("00"), DateTimeFormatInfo.CurrentInfo.DateSeparator,
					a.BeginTime.ToString("yyyy"));
				text = View.FindViewById<TextView>(Resource.Id.TextAdditionalInfo2);
				// Hour 9 and minute 5 give "09:05".
				text.Text = string.Format("{0:00}:{1:00}", a.BeginTime.Hour, a.BeginTime.Minute);
				text = View.FindViewById<TextView>(Resource.Id.TextAdditionalInfo3);
				var info = new List<string> { a.Comment, a.TvChannel };
				// Blank parts are dropped, so only a TV channel shows alone, both show as "comment
				// / channel", and neither hides the view.
				var formattedInfo = string.Join(" / ", info.Where(st => !string.IsNullOrWhiteSpace(st)));
				if (!string.IsNullOrWhiteSpace(formattedInfo))
				{
					text.Text = formattedInfo;
					text.Visibility = ViewStates.Visible;
				}
				else
					text.Visibility = ViewStates.Gone;

				text = View.FindViewById<TextView>(Resource.Id.TextAdditionalInfo4);
				text.Visibility = a.IsOdinarsOnly ? ViewStates.Visible : ViewStates.Gone;
			}
		}

		/// <summary>
		/// Runs from CartChanged, possibly off the UI thread, so the counter update is posted to
		/// the UI thread.
		/// </summary>
		private void OnAuthorizationChanged ()
		{
			if (IsAdded)
				Activity?.RunOnUiThread(UpdateCartCounter);
		}

		private void UpdateCartCounter ()
		{
			if (shareMenuItem != null)
			{
				try
				{
					var counter = ((RelativeLayout)shareMenuItem.ActionView).FindViewById<TextView>(0x7f0c00f9);
					counter.Text = HybridCartManager.CurrentCart?.Items?.Count.ToString();
					// A null cart or item list makes the comparison false, so the cart item is
					// hidden then, as it is for unauthorized users.
					shareMenuItem.SetVisible(AuthorizationManager.IsAuthorized && HybridCartManager.CurrentCart?.Items?.Count > 0);
				}
				catch (Exception exc)
				{
					LogAnalyticsException(exc);
				}
			}
		}

		/// <summary>
		/// Rebuilds the list from event a; _sportEvent still holds the previous copy until the end,
		/// so DetermineChanges compares old and new coefficients before the swap.
		/// </summary>
		private async Task initCoeffs (SportEvent a)
		{
			try
			{
				InitEvent (a);

				if (_sportEvent != null) {
					await Task.Run (() => BetsManager.DetermineChanges (_sportEvent.MainCoefficients, a.MainCoefficients));
					await Task.Run (() => BetsManager.DetermineChanges (_sportEvent.ExtraCoefficients, a.ExtraCoefficients));
				}

				var spacer = new Android.Views.View (Activity);
				spacer.SetMinimumHeight (loadingOverlay.Height);
				spacer.SetBackgroundResource (0x7f0a0070);

				_data.Clear ();

				// Main coefficients are passed true; extra ones get true only when there are no
				// main coefficients.
				if (a.MainCoefficients.Count > 0) {
					CommonBetsEventValuesWrapper.GenerateList (
						_data, a.MainCoefficients, true);
				}

				if (a.ExtraCoefficients.Count > 0) {
					CommonBetsEventValuesWrapper.GenerateList (
						_data, a.ExtraCoefficients, a.MainCoefficients.Count < 1);
				}

				// The adapter gets the filtered list while _data keeps every group, so a later
				// filter change can be applied without downloading again.
				_adapter.SetData (FilterVisualGroups (_data));
				_adapter.NotifyDataSetChanged ();


				if (firstUnroll && _adapter.ItemCount > 0) {
					_adapter.ExpandAllParents ();
					firstUnroll = false;
				}
			
				_sportEvent = a;
			}
			catch (Exception exc)
			{
				LogAnalyticsException(exc);
			}
		}

		public override async void OnResume()
		{
			base.OnResume ();

			SetAnalyticsScreen ("BetsEventValues");
			// Subscribed here and removed in OnPause, so cart updates reach only a visible
			// fragment.
			HybridCartManager.CartChanged += OnAuthorizationChanged;
			OnAuthorizationChanged ();

			if (_sportEvent != null) {
				if (_sportEvent.Id == this.selectedEventId) {
					this.InitEvent (_sportEvent);

					// An event with no coefficients in memory is treated as incomplete and
					// downloaded again.
					if (_sportEvent.MainCoefficients.Count + _sportEvent.ExtraCoefficients.Count >= 1) {
						HideLoading ();
						await initCoeffs (this._sportEvent);
					}
					else
						await refreshEvents ();
				}
				else {
					await refreshEvents();
				}
			}
			else {
				// With no event in memory the last cached event is tried; it is used only if it is
				// the event this screen was opened for, else the event is loaded.
				await loadCachedEvent ();

				if (_sportEvent != null) {
					if (_sportEvent.Id == this.selectedEventId) {
						HideLoading ();
						this.InitEvent (_sportEvent);
						await initCoeffs (_sportEvent);
					}
					else
						await refreshEvents ();
				}
				else
					await refreshEvents ();
			}
		}

		public override void OnPause ()
		{
			base.OnPause ();

			HybridCartManager.CartChanged -= OnAuthorizationChanged;
		}

		/// <summary>
		/// Cancelling the pending cart addition makes OnCoefficientClicked drop its result instead
		/// of touching a stopped screen.
		/// </summary>
		public override void OnStop ()
		{
			if (cts != null)
			{
				cts.Cancel ();
				cts = null;
			}

			base.OnStop();
		}

		/// <summary>
		/// Keeps only groups sharing at least one visual group id with the host's selection, e.g.
		/// selection {2,5} keeps a group with {5,9} and drops one with {1}; no selection keeps all.
		/// </summary>
		protected List<IParentObject> FilterVisualGroups (List<IParentObject> containers)
		{
			if (Activity == null)
				return new List<IParentObject> ();

			UpdateMenuButton ();

			if ((Activity as BetsEventValuesScreen).selectedVisualGroups != null
				&& (Activity as BetsEventValuesScreen).selectedVisualGroups.Count () > 0) {
				var list = containers.Where (a => ((a as CommonBetsEventValuesWrapper.GroupsContainerWrapper)
				                                   ).obj.VisualGroupIdsList.Intersect (
					          (Activity as BetsEventValuesScreen).selectedVisualGroups).Count () > 0).ToList ();
				return list;
			}

			return containers;
		}

		/// <summary>
		/// The filter icon is shown as on only when the host activity has at least one selected
		/// visual group.
		/// </summary>
		private void UpdateMenuButton ()
		{
			var menuItem = this.newShareMenuItem;
			if (menuItem != null) {
				if ((Activity as BetsEventValuesScreen).selectedVisualGroups != null) {
					var visualIds = (Activity as BetsEventValuesScreen).selectedVisualGroups;
					if (visualIds.Length > 0) {
						menuItem.SetIcon (Resource.Drawable.ic_filter_on);
						return;
					}
				}
				this.newShareMenuItem.SetIcon (Resource.Drawable.ic_filter_off);
			}

		}

		/// <summary>
		/// On an error, the error dialog offers a retry that runs refreshEvents again.
		/// </summary>
		public async Task OnEventsReceived(Dictionary<long, SportType> res, CallError error)
		{
			if (error != null) {
				((SlidingMenuActivity)Activity).ShowErrorDetails (Resource.String.Common_ErrorWhenDownloadingDataTitle, error,
					async () => {
						await refreshEvents();
					});
				return;
			}

			// Searches every sport and championship of the reply for the event with
			// selectedEventId; the first match is used.
			var ev = 	(from champ in 
				(from type in res.Values from champ in type.Championships.Values select champ)
				from e in champ.Events.Values
				where e.Id == selectedEventId
				select e).FirstOrDefault();

			if (ev != null) {
				await initCoeffs(ev);
				return;
			}

			// When the event is absent from the reply, a hint is shown and the live events are
			// queried for the same id; the go-to-live button is offered only if it appears there.
			this.ShowHint(Resource.String.Bets_CouldNotUpdateEventsHint);
			// Drops any earlier go-to-live handler so one from a previous refresh is not added
			// twice.
			this.RemoveHintButtonAction(NavigateToLive);

			var liveResult = await BetsManager.GetLiveEventsDetailedTaskAsync(CancellationToken.None, 0, new long[] { this.selectedEventId }, LanguageMapper.CurrentLanguage);

			if (liveResult != null && liveResult.NewOrModifiedItems != null
			    && liveResult.NewOrModifiedItems.Values.SelectMany(champ => champ.Championships.Values).SelectMany(e => e.Events.Values)
			    .FirstOrDefault(e => e.Id == selectedEventId) != null)
				this.AddHintButtonAction (Resource.String.Bets_GoToLiveEventHint, NavigateToLive);
		}

		protected void NavigateToLive (object sender, EventArgs args)
		{
			if (Activity != null && this._sportEvent != null)
				(this.Activity as INavigateToLiveEvent).NavigateTo(this._sportEvent);
		}

		/// <summary>
		/// ClearAsyncOperations returning true stops the refresh before a new request starts.
		/// </summary>
		public async Task refreshEvents ()
		{
			try
			{
				if (ClearAsyncOperations ())
					return;

				var refreshCts = new System.Threading.CancellationTokenSource();
				ctsList.Add(refreshCts);
				var token = refreshCts.Token;
				AdjustRefreshMenuItem ();

				try
				{
					ShowLoading ();
					var result = await BetsManager.GetOfflineEventsWithExtrasByEventTaskAsync(token, new long[] { this.selectedEventId }, 0, LanguageMapper.CurrentLanguage);
					HideLoading ();

					if (Activity == null)
						return;

					// A cancelled source stays in ctsList and its result is not used, so only an
					// uncancelled refresh updates the list.
					if (!token.IsCancellationRequested)
						ctsList.Remove(refreshCts);
					AdjustRefreshMenuItem ();

					if (!token.IsCancellationRequested)
						await OnEventsReceived(result.NewOrModifiedItems, result.Error);

					refresher.Refreshing = false;
					// The refresh item stays locked for 3 seconds after a load; the finally block
					// unlocks it while the fragment is still attached.
					LockRefreshItem (true);
					await Task.Delay (3000);
				}
				finally
				{
					if (Activity != null)
						LockRefreshItem (false);
				}
			}
			catch (Exception exc)
			{
				LogAnalyticsException (exc);
			}
		}

		public override bool OnOptionsItemSelected (IMenuItem item)
		{
			switch (item.ItemId)
			{
			case Resource.Id.menu_oddsFilter:
				showOddsFilter();
				return true;

			case Resource.Id.refreshItem:
				// The refresh is posted to the UI thread so its view updates run there.
				Activity.RunOnUiThread(async () => await refreshEvents());
				return true;

			default:
				return base.OnOptionsItemSelected(item);
			}
		}

		/// <summary>
		/// Counts how many coefficient groups carry each visual group id, e.g. groups with {1,2}
		/// and {2} give group 1 a count of 1 and group 2 a count of 2, and passes these counts with
		/// the current selection to the host.
		/// </summary>
		private void showOddsFilter ()
		{
			var currentEvent = _sportEvent;

			if (currentEvent != null) {
				var visualGroupIds = new List<long> ();

				var containers = currentEvent.MainCoefficients.Values.ToList ();
				containers.AddRange (currentEvent.ExtraCoefficients.Values.ToList ());

				foreach (var ids in containers.Select (c => c.VisualGroupIdsList).ToList ())
					visualGroupIds.AddRange (ids);

				visualGroupIds = visualGroupIds.Distinct ().ToList ();

				var dict = new Dictionary<VisualGroup,long> ();
				foreach (var id in visualGroupIds) {
					dict.Add (Template.VisualGroupsData [id], containers.Count (a => a.VisualGroupIdsList.Contains (id)));
				}

				(Activity as IFilterableByBetTypes).ShowFilterRequested (dict, (Activity as BetsEventValuesScreen).selectedVisualGroups);
			}
		}

		protected void OnCartClicked(object sender, EventArgs e)
		{
			if (IsAdded) {
				var intent = new Intent (Activity, typeof(CartEditCheckout));
				StartActivity (intent);
				Activity.OverridePendingTransition (0x7f040013, 0x7f040015);
			}
		}

		/// <summary>
		/// Opens the statistics screen only when the event has a statistics link.
		/// </summary>
		private void goStat (object sender, EventArgs e)
		{
			if (Activity == null || _sportEvent == null || string.IsNullOrEmpty (_sportEvent.StatLink))
				return;

			var intent = new Intent (Activity, typeof(StatisticsScreen));
			intent.PutExtra ("url", _sportEvent.StatLink);
			StartActivity (intent);
			Activity.OverridePendingTransition (0x7f040013, 0x7f040015);
		}

		public override void OnAttach (Context context)
		{
			base.OnAttach (context);

			// The host must implement both interfaces; other methods cast Activity to them without
			// checking.
			if (!(context is IFilterableByBetTypes))
				throw new InvalidOperationException (context + " must implement IFilterableByBetTypes");

			if (!(context is INavigateToLiveEvent))
				throw new InvalidOperationException (context + " must implement INavigateToLiveEvent");
		}

		public override void OnCreateOptionsMenu (IMenu menu, MenuInflater inflater)
		{
			inflater.Inflate (Resource.Menu.ToolbarMenu, menu);

			refreshMenuItem = menu.FindItem (Resource.Id.refreshItem);
			newShareMenuItem = menu.FindItem (Resource.Id.menu_oddsFilter);

			// The cart item gets a custom action view whose click opens the cart and whose counter
			// UpdateCartCounter fills.
			shareMenuItem = (IMenuItem)menu.FindItem (Resource.Id.menu_Cart);
			shareMenuItem.SetActionView (0x7f0300d9);
			var cartLayout = (RelativeLayout)shareMenuItem.ActionView;
			cartLayout.FindViewById<ImageView> (Resource.Id.MenuItemImage).SetImageResource (Resource.Drawable.ic_cart);
			cartLayout.Click += OnCartClicked;

			// With the menu built, the cart counter, refresh item and filter icon are brought up
			// to date at once.
			OnAuthorizationChanged ();

			AdjustRefreshMenuItem ();

			UpdateMenuButton ();

			base.OnCreateOptionsMenu (menu, inflater);
		}
	}
}
