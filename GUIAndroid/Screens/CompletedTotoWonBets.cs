/*
 * Shows the won bets of one completed toto as a paged expandable list, with 128 bets per page.
 * OnCreate builds the list with an empty adapter, fills the header from the toto, and restores the
 * toto, its id and the current page from the saved bundle or the launching intent. OnResume, the
 * refresh menu item and page clicks all run GetTotoBetsInPageAsync. That method sets the page
 * count from the server's item total and hands the page's bets to HandleGetWinBets, which swaps
 * the adapter data. Cancellation sources are shared with the base class through ctsList.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Core.BL;
using Core.BL.Managers;
using Core.DL;
using Core.Utils;
using MonoDroid.Pagination;
using System.Threading;
using System.Threading.Tasks;
using Android.Support.V7.App;
using Android.Support.V4.Widget;
using Serializer = Core.Serializer;

namespace GUIAndroid.Screens
{
	[Activity(Label = "", ConfigurationChanges = global::Android.Content.PM.ConfigChanges.KeyboardHidden | global::Android.Content.PM.ConfigChanges.Orientation | global::Android.Content.PM.ConfigChanges.ScreenSize)]
	public class CompletedTotoWonBets : SlidingMenuActivity
	{
		public const string EXTRA_TOTO = "TOTO";
		public const string EXTRA_TOTO_ID = "TOTO_ID";
		/// <summary>
		/// Bundle and intent keys; the same keys are used for saving state and for reading launch
		/// extras.
		/// </summary>
		public const string EXTRA_CURRENT_PAGE = "CURRENT_PAGE";

		private TotoWonBetsAdapter adapter;
		private List<BetsManager.GetTotoWinBetsCompletedEventArgs.TotoWinBet> betsList;
		private ExpandableListView blv_Bets;
		PaginationView paginationView;
		long totoId;
		TotoItem toto;
		int currentPage = 1;
		private const int ITEMS_PER_PAGE = 128;

		#region OnCreate

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

			SetContentView(Resource.Layout.completed_toto_wins_details_screen);
			SetSlidingMenuView(Resource.Layout.complete_toto_win_bets_content);
			CreateSlidingMenu(Resource.Id.sidemenu_frame);

			betsList = new List<BetsManager.GetTotoWinBetsCompletedEventArgs.TotoWinBet>();
			adapter = new TotoWonBetsAdapter(this, betsList);
			blv_Bets = FindViewById<ExpandableListView>(Resource.Id.blv_Bets);
			blv_Bets.SetAdapter(adapter);

			// A saved bundle takes precedence, so a recreated screen returns to the page it was on
			// rather than page 1.
			if (bundle != null)
			{
				totoId = bundle.GetLong(EXTRA_TOTO_ID);
				toto = Serializer.BinaryDeserializeObject<TotoItem>(bundle.GetByteArray(EXTRA_TOTO));
				currentPage = bundle.GetInt(EXTRA_CURRENT_PAGE);
			}
			else
			{
				// A missing id extra yields -1, which is still sent to the server as is.
				totoId = Intent.GetLongExtra(EXTRA_TOTO_ID, -1);
				toto = Serializer.BinaryDeserializeObject<TotoItem>(Intent.GetByteArrayExtra(EXTRA_TOTO));
				currentPage = 1;
			}

			UpdateTotoDetails(toto);

			paginationView = FindViewById<PaginationView>(Resource.Id.pagination_view);
			paginationView.PageClicked += HandlePageClicked;
		}

		protected override void OnSaveInstanceState(Bundle outState)
		{
			base.OnSaveInstanceState(outState);
			// The toto is saved as bytes because the bundle only carries primitive values and
			// arrays here.
			outState.PutByteArray(EXTRA_TOTO, Serializer.BinarySerializeObject(toto));
			outState.PutLong(EXTRA_TOTO_ID, totoId);
			outState.PutInt(EXTRA_CURRENT_PAGE, currentPage);
		}

		#endregion

		#region UI Updates

		protected void UpdateTotoDetails(TotoItem toto)
		{
			FindViewById<TextView>(Resource.Id.tvw_TotoName).Text = toto.Name;
			FindViewById<TextView>(Resource.Id.tvw_JackpotPoll).Text = $"{toto.Jackpot.ToString(BLTicket.FormatGrouping)}{sloppyUriInterjectionLegless.UihSeriesGreenKindred158(1230)}{toto.Pool.ToString(BLTicket.FormatGrouping)}";
			FindViewById<TextView>(Resource.Id.tvw_TotoDate).Text = string.Format(sloppyUriInterjectionLegless.UihSeriesGreenKindred158(1268), toto.Date.Day.ToString(), toto.Date.Month.ToString(), toto.Date.Hour.ToString(), toto.Date.Minute.ToString());
			FindViewById<TextView>(Resource.Id.tvw_TotalBets).Text = toto.BetsCount.ToString();
		}

		#endregion

		#region Get data

		/// <summary>
		/// Loads the current page, and the caller must set currentPage beforehand.
		/// </summary>
		async Task GetTotoBetsInPageAsync()
		{
			// When ClearAsyncOperations returns true (a load was running and is cancelled) the
			// request is skipped entirely, with no spinner and no menu change.
			if (ClearAsyncOperations())
				return;

			var cts = new CancellationTokenSource();
			ctsList.Add(cts);
			AdjustRefreshMenuItem();
			ShowLoading();
			var awaiter = BetsManager.GetTotoWinBetsTaskAsync(cts.Token, totoId, currentPage, ITEMS_PER_PAGE, LanguageMapper.CurrentLanguage);
			// An already completed task skips the await and its continuation.
			if (!awaiter.IsCompleted)
			{
				await awaiter;
			}

			var result = awaiter.Result;

			HideLoading();

			// A cancelled source is left in ctsList for the base class to handle; only a source
			// that finished normally is removed here.
			if (!cts.Token.IsCancellationRequested)
				ctsList.Remove(cts);

			AdjustRefreshMenuItem();

			if (result.Error == null)
			{
				// The page count is rounded up, so 300 items gives 300/128 = 2.34, which shows as
				// 3 pages. On error the pagination keeps its previous state.
				paginationView.Init((int)Math.Ceiling(((double)result.ItemsCount) / ITEMS_PER_PAGE), currentPage);
			}

			// Results are dropped if the screen is hidden or the request was cancelled, so a stale
			// page never overwrites newer data.
			if (isVisible && !cts.Token.IsCancellationRequested)
				HandleGetWinBets(result.WinBetsList, result.Error);
		}

		public override bool OnCreateOptionsMenu(IMenu menu)
		{
			MenuInflater.Inflate(Resource.Menu.refresh, menu);
			// Kept so the spinner logic and the drawer handlers can toggle the refresh item later.
			refreshMenuItem = menu.FindItem(Resource.Id.action_refresh);
			AdjustRefreshMenuItem();
			return base.OnCreateOptionsMenu(menu);
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			switch (item.ItemId)
			{
				case Resource.Id.action_refresh:
					{
						// Starts a reload of the current page; the click returns immediately.
						RunOnUiThread(async () => await GetTotoBetsInPageAsync());
					}
					return true;

				default:
					return base.OnOptionsItemSelected(item);
			}
		}

		#endregion

		#region Handling get data

		protected override async void OnResume()
		{
			base.OnResume();

			SetAnalyticsScreen(nameof(CompletedTotoWonBets));
			// Every resume reloads the page, so data is refreshed after returning from other
			// screens.
			await GetTotoBetsInPageAsync();
		}

		#endregion

		#region Handle Callbacks

		private void HandleGetWinBets(List<BetsManager.GetTotoWinBetsCompletedEventArgs.TotoWinBet> winBetsList, CallError error)
		{
			if (error == null)
			{
				// The field is replaced by the server's list instead of being filled in place, and
				// the adapter is then given that same list.
				betsList = winBetsList;

				HideHint();
				// An empty page shows the empty-tickets hint over the list.
				if (betsList.Count < 1)
					ShowHint(Resource.Drawable.empty_won_tickets_hint);

				adapter.SetData(betsList);
				adapter.NotifyDataSetChanged();
			}
			else
				ShowErrorDetails(Resource.String.error_loading_data_message, error, null);
		}

		#endregion

		#region Paging

		async void HandlePageClicked(object sender, int page)
		{
			// The page is stored before loading, because the loader reads currentPage rather than
			// taking a parameter.
			currentPage = page;
			await GetTotoBetsInPageAsync();
		}

		#endregion

		protected override void OnPause()
		{
			base.OnPause();
		}
		protected override void OnDrawerOpened(object sender, ActionBarDrawerEventArgs e)
		{
			base.OnDrawerOpened(sender, e);
			// The refresh action is hidden while the side menu is open and shown again when it
			// closes.
			refreshMenuItem.SetVisible(false);
		}

		protected override void OnDrawerClosed(object sender, ActionBarDrawerEventArgs e)
		{
			base.OnDrawerClosed(sender, e);
			refreshMenuItem.SetVisible(true);
		}
	}
}
