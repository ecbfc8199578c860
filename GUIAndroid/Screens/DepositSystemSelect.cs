/*
 * Android screen that lists the deposit payment systems for the signed-in account. It shows the
 * account id and available balance, and fills a RecyclerView through PaymentSystemsAdapter.
 * Tapping a system opens CommonDepositForm with that system serialized into the intent, and a
 * button opens CommonWebScreen. GetSystems runs on resume, from the refresh menu item and from
 * pull-to-refresh. It passes the reply to handleGetPaymentSystemsResult only while the screen is
 * visible and its own token is not cancelled.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;
using Core;
using Core.BL;
using Core.BL.Managers;
using Core.Utils;
using Core.DL;
using Android.OS;
using System.Threading.Tasks;
using Android.App;
using Android.Content.PM;

namespace GUIAndroid.Screens
{
	[Activity(Label = "", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.KeyboardHidden | ConfigChanges.ScreenSize)]
	public class DepositSystemSelect : AuthorizationRequiredActivity
	{
		TextView balanceText;
		PaymentSystemsAdapter adapter;
		Dictionary<string, CommonPaymentSystem> paymentSystems;
		Android.Support.V7.Widget.RecyclerView recyclerView;
		Android.Support.V7.Widget.RecyclerView.LayoutManager layoutManager;
		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			SetContentView(2130903137);
			SetSlidingMenuView(2130903247);
			CreateSlidingMenu(2131231239);
			balanceText = FindViewById<TextView>(2131493105);
			TextView balanceIdView = FindViewById<TextView>(2131493106);
			balanceIdView.Text = AuthorizationManager.accountInfo.Id.ToString();
			string currencySign;
			// The return value is not checked, so the sign stays whatever the out parameter was
			// left as.
			Utils.TryGetCurrencySymbolByCode(LanguageMapper.CurrentLanguage, AuthorizationManager.accountInfo.IdType, out currencySign);
			currencySign = i.a(20943 /* 0x51cf */) + currencySign;
			balanceText.Text = AuthorizationManager.accountInfo.Balance.Available.ToString(i.a(4309 /* 0x10c5 */)) + currencySign;
			paymentSystems = new Dictionary<string, CommonPaymentSystem>();
			// The adapter starts over the empty dictionary, and each later load swaps its contents
			// through SetData.
			adapter = new PaymentSystemsAdapter(paymentSystems);
			recyclerView = FindViewById<Android.Support.V7.Widget.RecyclerView>(2131493244);
			layoutManager = new Android.Support.V7.Widget.LinearLayoutManager(this);
			recyclerView.SetLayoutManager(layoutManager);
			recyclerView.SetAdapter(adapter);
			// Each tap serializes the chosen system into the intent extras. ReorderToFront plus
			// ClearTop brings an existing deposit form forward instead of stacking a new one.
			adapter.ItemClick += (object sender, CommonPaymentSystem paymentSystem) =>
			{
				Intent depositIntent = new Intent(this, typeof(CommonDepositForm));
				depositIntent.PutExtra(i.a(7432), Core.Serializer.BinarySerializeObject(paymentSystem));
				this.StartActivity(depositIntent.AddFlags(ActivityFlags.ReorderToFront).AddFlags(ActivityFlags.ClearTop));
				this.OverridePendingTransition(2130968595, 2130968597);
			};
			FindViewById<Button>(2131493245).Click += delegate
			{
				Intent browserIntent = new Intent(this, typeof(CommonWebScreen));
				browserIntent.PutExtra(i.a(7422), GetString(2131230948));
				browserIntent.PutExtra(i.a(7376), i.a(7364));
				browserIntent.PutExtra(i.a(7412), i.a(7398));
				this.StartActivity(browserIntent);
				this.OverridePendingTransition(2130968595, 2130968597);
			};

		}
		#region Refresh
		/// <summary>
		/// A load starts only when refresher.Clickable is false, but the spinner is stopped either
		/// way.
		/// </summary>
		protected async override void HandleRefresh(object sender, EventArgs e)
		{
			if (!refresher.Clickable)
				await GetSystems();
			refresher.Refreshing = false;
		}

		async Task GetSystems()
		{
			try
			{
				// Earlier loads are cancelled before this one starts, so only the newest updates the list.
				ClearAsyncOperations();
				{
					System.Threading.CancellationTokenSource cts;
					// Registering the source in ctsList lets ClearAsyncOperations reach this load
					// when a newer one begins.
					ctsList.Add(cts = new System.Threading.CancellationTokenSource());
					System.Threading.CancellationToken ct = cts.Token;
					AdjustRefreshMenuItem();
					try
					{
						ShowLoading();
						var result = await PaymentSystemsManager.GetAvailableDepositSystemsTaskAsync(ct, LanguageMapper.CurrentLanguage);
						HideLoading();
						// A cancelled source is left in ctsList.
						if (!ct.IsCancellationRequested)
							ctsList.Remove(cts);
						AdjustRefreshMenuItem();
						// When the screen is hidden, the result is dropped and the refresh item
						// stays locked for 3 seconds (1000 × 3 ms).
						if (isVisible)
						{
							if (!ct.IsCancellationRequested)
								handleGetPaymentSystemsResult(result.Reply, result.Error);
							refresher.Refreshing = false;
						}
						else
						{
							LockRefreshItem(true);
							await Task.Delay(1000 * 3);
							LockRefreshItem(false);
						}
					}
					finally
					{
						// Runs even when the awaited call throws, so the refresh item is not left
						// locked.
						if (refreshMenuItem != null && refreshMenuItem.ActionView != null)
							LockRefreshItem(false);
					}
					cts = null;
					ct = new System.Threading.CancellationToken();
				}
			}
			catch (Exception ex)
			{
				LogAnalyticsException(ex);
			}
		}
		#endregion
		#region Evants
		public override bool OnCreateOptionsMenu(global::Android.Views.IMenu menu)
		{
			MenuInflater.Inflate(2131820555, menu);
			refreshMenuItem = menu.FindItem(2131493547);
			AdjustRefreshMenuItem();
			return base.OnCreateOptionsMenu(menu);
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			int itemId = item.ItemId;
			if (itemId == 2131493547)
			{
				RunOnUiThread(async () => await GetSystems());
				return true;
			}
			return base.OnOptionsItemSelected(item);
		}

		protected async override void OnResume()
		{
			Logging.Log(i.a(7352));
			base.OnResume();
			SetAnalyticsScreen(i.a(7324));
			HighlightItem(MenuItemId.AccountOperations);
			// Unauthorized sessions skip the load, leaving the list as it was.
			if (AuthorizationManager.IsAuthorized)
				await GetSystems();
		}

		protected override void OnStop()
		{
			Logging.Log(i.a(7460));
			base.OnStop();
		}
		#endregion
		#region Prepare data
		/// <summary>
		/// On error, details are shown and the previous list is kept. Otherwise the field and the
		/// adapter data are replaced, and an empty reply (Count 0) shows the hint.
		/// </summary>
		void handleGetPaymentSystemsResult(Dictionary<string, CommonPaymentSystem> systems, CallError error)
		{
			if (error != null)
			{
				ShowErrorDetails(2131231249, error, null);
				return;
			}
			paymentSystems = systems;
			HideHint();
			if (systems.Count < 1)
			{
				ShowHint(2131231246);
			}
			adapter.SetData(systems);
			adapter.NotifyDataSetChanged();
		}
		protected override void OnDrawerOpened(object sender, ActionBarDrawerEventArgs e)
		{
			base.OnDrawerOpened(sender, e);
			// Relies on OnCreateOptionsMenu having already set refreshMenuItem.
			refreshMenuItem.SetVisible(false);
		}

		protected override void OnDrawerClosed(object sender, ActionBarDrawerEventArgs e)
		{
			base.OnDrawerClosed(sender, e);
			refreshMenuItem.SetVisible(true);
		}
		#endregion
	}
}
