/*
 * Shows the account's withdrawal requests one page at a time. Loads start on resume (only when
 * authorized), on a pull refresh, from the refresh menu item, on a page click and after a
 * successful cancel, and all of them go through LoadWithdrawalsAsync. Each load adds its token
 * source to ctsList, asks OperationsManager for currentPage, then updates the pagination, the
 * adapter and the empty hint. After a load without an error, the refresh item stays locked for
 * three seconds. currentPage is kept in the saved state, so a recreated screen reloads the same
 * page.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;

using MonoDroid.Pagination;

using Core;
using Core.BL;
using Core.BL.Managers;
using Core.DL;

namespace GUIAndroid.Screens
{
	/// <summary>
	/// The account's withdrawal requests, page by page, with a cancel button on the requests that
	/// can still be cancelled. Written after AccountOperations.
	/// </summary>
	[Activity(
		Label = "",
		ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.KeyboardHidden)]
	public class AccountWithdrawals : AuthorizationRequiredActivity
	{
		WithdrawalsAdapter withdrawalsAdapter;
		ListView withdrawalsListView;
		PaginationView bottomPagination;
		/// <summary>
		/// One-based page number: it starts at 1 on a fresh screen, comes back from the saved state
		/// on a restored one, and is set by the pagination view.
		/// </summary>
		int currentPage;
		/// <summary>
		/// Sets both the request size and the page count: 130 requests give Math.Ceiling(130 /
		/// 64.0) = 3 pages.
		/// </summary>
		const int PageSize = 64;
		const string PageNumberState = "PageNumberState";

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

			SetContentView(Resource.Layout.Empty);
			SetSlidingMenuView(Resource.Layout.AccountHistoryWithdrawals);

			CreateSlidingMenu(Resource.String.withdrawals);

			withdrawalsAdapter = new WithdrawalsAdapter(this, new Dictionary<long, Withdrawal>());
			withdrawalsAdapter.ItemCancelRequested += HandleCancelRequested;
			withdrawalsListView = FindViewById<ListView>(Resource.Id.operationsListView);
			withdrawalsListView.Adapter = withdrawalsAdapter;

			bottomPagination = FindViewById<PaginationView>(Resource.Id.gamePaginatonView);
			bottomPagination.PageClicked += HandlePageClicked;

			// A restored screen reads the page that OnSaveInstanceState wrote under
			// PageNumberState.
			currentPage = bundle != null ? bundle.GetInt(PageNumberState) : 1;
		}

		protected override void OnSaveInstanceState(Bundle outState)
		{
			base.OnSaveInstanceState(outState);
			outState.PutInt(PageNumberState, currentPage);
		}

		protected override async void OnResume()
		{
			base.OnResume();

			SetAnalyticsScreen("AccountWithdrawals");

			HighlightItem(MenuItemId.AccountWithdrawals);

			if (AuthorizationManager.IsAuthorized)
			{
				await LoadWithdrawalsAsync();
			}
		}

		protected override async void HandleRefresh(object sender, EventArgs e)
		{
			// The load runs only while refresher is not clickable, but the refresh spinner is
			// stopped in either case.
			if (!refresher.Clickable)
			{
				await LoadWithdrawalsAsync();
			}

			refresher.Refreshing = false;
		}

		private async Task LoadWithdrawalsAsync()
		{
			try
			{
				// When ClearAsyncOperations returns true, this call loads nothing.
				if (ClearAsyncOperations())
				{
					return;
				}

				var cts = new CancellationTokenSource();
				ctsList.Add(cts);
				CancellationToken cancellationToken = cts.Token;

				AdjustRefreshMenuItem();

				try
				{
					ShowLoading();

					var result = await OperationsManager.GetWithdrawalsTaskAsync(cancellationToken, currentPage, PageSize, 0, LanguageMapper.CurrentLanguage);

					HideLoading();

					// The source leaves ctsList only when it was not cancelled.
					if (!cancellationToken.IsCancellationRequested)
					{
						ctsList.Remove(cts);
					}

					AdjustRefreshMenuItem();
					if (result.Error == null)
					{
						// The pagination is set before the visibility check, so it matches the
						// result even when the list is not redrawn. Zero requests give zero pages.
						bottomPagination.Init((int)Math.Ceiling(result.TotalItemsCount / (double)PageSize), currentPage);
					}

					// A hidden screen skips the list, the hint and the error, but the finally
					// block still unlocks the refresh item.
					if (!isVisible)
					{
						return;
					}

					refresher.Refreshing = false;

					if (result.Error == null)
					{
						HideErrorDetails();

						withdrawalsAdapter.SetData(result.Items);
						withdrawalsAdapter.NotifyDataSetChanged();

						if (result.Items.Count < 1)
						{
							ShowHint(Resource.String.withdrawalListIsEmpty);
						}
						else
						{
							HideHint();
						}
					}
					else if (!cancellationToken.IsCancellationRequested)
					{
						ShowErrorDetails(Resource.String.errorListingWithdrawals, result.Error, async () => await LoadWithdrawalsAsync());
					}

					// Only a load without an error locks the refresh item. The finally block
					// unlocks it after the three-second delay, or at once when there is an error.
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
			catch (Exception ex)
			{
				LogAnalyticsException(ex);
			}
		}

		/// <summary>
		/// Cancels the request and shows the list again, with the request's new status.
		/// </summary>
		async void HandleCancelRequested(object sender, long id)
		{
			// The cancel is sent with CancellationToken.None, so leaving the screen does not stop
			// it. If it fails, the list is not reloaded.
			try
			{
				ShowLoading();
				var result = await OperationsManager.CancelWithdrawRequestTaskAsync(CancellationToken.None, id, LanguageMapper.CurrentLanguage);
				HideLoading();

				if (result.Error != null)
				{
					ShowErrorDetails(Resource.String.withdrawals, result.Error);
					return;
				}

				await LoadWithdrawalsAsync();
			}
			catch (Exception ex)
			{
				LogAnalyticsException(ex);
			}
		}

		async void HandlePageClicked(object sender, int page)
		{
			// The page is stored before the load, so both the request and any later saved state
			// use it.
			currentPage = page;

			await LoadWithdrawalsAsync();
		}

		public override bool OnCreateOptionsMenu(IMenu menu)
		{
			MenuInflater.Inflate(Resource.Menu.RefreshMenu, menu);
			refreshMenuItem = menu.FindItem(Resource.Id.action_refresh);
			AdjustRefreshMenuItem();

			return base.OnCreateOptionsMenu(menu);
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			switch (item.ItemId)
			{
				case Resource.Id.action_refresh:
					RunOnUiThread(async () => await LoadWithdrawalsAsync());
					return true;

				default:
					return base.OnOptionsItemSelected(item);
			}
		}

		protected override void OnDrawerOpened(object sender, ActionBarDrawerEventArgs e)
		{
			base.OnDrawerOpened(sender, e);
			// The refresh item is hidden while the drawer is open and shown again when it closes.
			refreshMenuItem.SetVisible(false);
		}

		protected override void OnDrawerClosed(object sender, ActionBarDrawerEventArgs e)
		{
			base.OnDrawerClosed(sender, e);
			refreshMenuItem.SetVisible(true);
		}
	}
}
