/*
 * Lists the toto draws open for betting in a RecyclerView. Each resume, pull refresh and refresh
 * menu item calls GetTotoTask. It registers a token source in ctsList and asks BetsManager for
 * page 1 with up to TOTO_ITEM_COUNT draws. GetTotoResult then replaces totos and passes the same
 * dictionary to the adapter. A tap looks up the draw again in totos by its id and serializes it
 * for CurrentTotoItems.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Core;
using Core.BL;
using Core.BL.Managers;
using Core.DL;

namespace GUIAndroid.Screens
{
	/// <summary>
	/// The toto draws open for betting. A tap opens the draw's coupon (CurrentTotoItems); the
	/// previous draws are reached through CompletedTotoSelect.
	/// </summary>
	[Activity(Label = "", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.KeyboardHidden | ConfigChanges.ScreenSize)]
	public class CurrentTotoSelect : SlidingMenuActivity
	{
		private TotoListAdapter adapter;
		/// <summary>
		/// Draws keyed by id. The adapter and the click handler read the dictionary that
		/// GetTotoResult stored last.
		/// </summary>
		private Dictionary<long, TotoItem> totos;

		/// <summary>
		/// Page size sent to the server; the open draws fit on one page.
		/// </summary>
		private const int TOTO_ITEM_COUNT = 128;

		private RecyclerView recyclerView;

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

			SetContentView(Resource.Layout.TotoSelect);

			SetSlidingMenuView(Resource.Layout.BackgroundSliding);

			CreateSlidingMenu(Resource.String.currentTotos);

			totos = new Dictionary<long, TotoItem>();

			recyclerView = FindViewById<RecyclerView>(Resource.Id.lvTotos);
			recyclerView.SetLayoutManager(new LinearLayoutManager(this));

			adapter = new TotoListAdapter(totos);
			adapter.ItemClick += OnCurrentTotoClick;
			recyclerView.SetAdapter(adapter);

			FindViewById<Button>(Resource.Id.btnPreviousTotos).Click += (sender, e) =>
			{
				StartActivity(new Intent(this, typeof(CompletedTotoSelect)));
				OverridePendingTransition(Resource.Animation.anim_slide_right, Resource.Animation.anim_no_animation);
			};
		}

		protected override async void HandleRefresh(object sender, EventArgs e)
		{
			if (!refresher.Clickable)
			{
				await GetTotoTask();
			}

			refresher.Refreshing = false;
		}

		private async Task GetTotoTask()
		{
			try
			{
				// When ClearAsyncOperations returns true, no request is sent.
				if (ClearAsyncOperations())
					return;

				CancellationTokenSource tSource = new CancellationTokenSource();
				ctsList.Add(tSource);

				var cancellationToken = tSource.Token;

				AdjustRefreshMenuItem();
				ShowLoading();

				try
				{
					var result = await BetsManager.GetTotoListTaskAsync(cancellationToken, false, 1, TOTO_ITEM_COUNT, LanguageMapper.CurrentLanguage);

					HideLoading();
					// The source leaves ctsList only when it was not cancelled.
					if (!cancellationToken.IsCancellationRequested)
						ctsList.Remove(tSource);

					AdjustRefreshMenuItem();

					// A hidden screen gets neither the list nor the error, and the finally block
					// still unlocks the refresh item.
					if (!isVisible)
						return;

					// A cancelled request's result is dropped, and that includes its error.
					if (!cancellationToken.IsCancellationRequested)
						GetTotoResult(result.Reply, result.Error);

					refresher.Refreshing = false;

					// The refresh item is locked for three seconds after every request that gets
					// this far, whether or not it failed, and the finally block unlocks it.
					LockRefreshItem(true);
					await Task.Delay(3000);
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

		private void GetTotoResult(Dictionary<long, TotoItem> reply, CallError error)
		{
			if (error != null)
			{
				ShowErrorDetails(Resource.String.errorReceivingTotos, error);
				return;
			}

			// When there is no error, the reply replaces the whole dictionary, so draws missing
			// from it disappear from the list.
			totos = reply;

			// The hint is hidden first and shown again only for an empty reply.
			HideHint();

			if (totos.Count < 1)
				ShowHint(Resource.String.noTotosAvailable);

			adapter.SetData(totos);
			adapter.NotifyDataSetChanged();
		}

		public override bool OnCreateOptionsMenu(IMenu menu)
		{
			MenuInflater.Inflate(Resource.Menu.refreshmenu, menu);

			refreshMenuItem = menu.FindItem(Resource.Id.action_refresh);
			AdjustRefreshMenuItem();

			return base.OnCreateOptionsMenu(menu);
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			switch (item.ItemId)
			{
				case Resource.Id.action_refresh:
					// RefreshClick runs GetTotoTask on the UI thread, as OnResume does.
					RunOnUiThread(RefreshClick);
					return true;
			}

			return base.OnOptionsItemSelected(item);
		}

		private async void RefreshClick()
		{
			await GetTotoTask();
		}

		protected async override void OnResume()
		{
			base.OnResume();

			SetAnalyticsScreen("CurrentTotoSelect");
			HighlightItem(MenuItemId.Toto);

			await GetTotoTask();
		}

		protected override void OnDrawerOpened(object sender, ActionBarDrawerEventArgs e)
		{
			base.OnDrawerOpened(sender, e);
			refreshMenuItem.SetVisible(false);
		}

		protected override void OnDrawerClosed(object sender, ActionBarDrawerEventArgs e)
		{
			base.OnDrawerClosed(sender, e);
			refreshMenuItem.SetVisible(true);
		}

		/// <summary>
		/// Opens the coupon of the draw with its id and a copy of the draw, as CurrentTotoItems reads them.
		/// </summary>
		private void OnCurrentTotoClick(object sender, TotoItem e)
		{
			var totoScreen = new Intent(this, typeof(CurrentTotoItems));

			totoScreen.PutExtra("TotoID", e.Id);
			// The draw is taken from totos by the clicked id, under the key that CurrentTotoItems
			// reads.
			totoScreen.PutExtra(CurrentTotoItems.EXTRA_TOTO, Serializer.BinarySerializeObject(totos[e.Id]));
			StartActivity(totoScreen);
			OverridePendingTransition(Resource.Animation.anim_slide_right, Resource.Animation.anim_no_animation);
		}
	}
}
