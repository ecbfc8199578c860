/*
 * Shows a finished toto: a header with its name, date, bet count and jackpot/pool, then a list of
 * championships with their events, and a table of winning rows. OnCreate takes the toto and its id
 * from saved state if there is any, otherwise from the launching intent. Only the saved-state path
 * draws the distribution right away. OnResume, pull-to-refresh and the menu refresh all run
 * HandleReloadAsync, which fetches the bets list. HandleTotoBetsListLoaded then replaces
 * currentToto with the reply entry keyed by totoId and redraws the screen. The won bets button
 * passes the same id and serialized toto on to CompletedTotoWonBets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Content;
using Android.Content.PM;

using Core;
using Core.BL;
using Core.BL.Managers;
using Core.DL;
using Core.Utils;
using Toolbox = Android.Support.V7.Widget.Toolbar;
using static Core.BL.CommonForm;

using Color = Android.Graphics.Color;

namespace GUIAndroid.Screens
{
	/// <summary>
	/// Because these configuration changes are declared, rotation or a keyboard change does not
	/// recreate the activity, so the views and fields survive them.
	/// </summary>
	[Activity(Label = "", ConfigurationChanges = ConfigChanges.KeyboardHidden | ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
	public class CompletedTotoDistribution : SlidingMenuActivity
	{
		private Button	wonBetsButton;

		/// <summary>
		/// This is the toto last shown. It is replaced when a reply contains totoId, and it is
		/// serialized into saved state and into the won bets intent.
		/// </summary>
		private TotoItem				currentToto;
		/// <summary>
		/// This is the key looked up in the server reply. It is -1 when the launching intent
		/// carries no id.
		/// </summary>
		private long					totoId;

		private LinearLayout			winListLayout;
		private LinearLayout			champsLayout;
		private View					winListContainer;

		/// <summary>
		/// The same two keys are used for the saved-state bundle, the incoming intent and the
		/// intent sent to CompletedTotoWonBets.
		/// </summary>
		public const string EXTRA_TOTO = "TOTO";
		public const string EXTRA_TOTO_ID = "TOTO_ID";

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

			SetContentView(Resource.Layout.CompletedTotoDistributionLayout);

			SetSlidingMenuView(Resource.Layout.SlidingMenuListLayout);
			CreateSlidingMenu(Resource.String.CaptionCompletedTotoDistribution);

			wonBetsButton = FindViewById<Button>(Resource.Id.button_toto_won_bets);
			wonBetsButton.Click += new EventHandler(HandleWonBetsClick);

			winListLayout = FindViewById<LinearLayout>(Resource.Id.linearlayout_toto_winlist);
			champsLayout = FindViewById<LinearLayout>(Resource.Id.linearlayout_toto_champs);

			winListContainer = FindViewById(Resource.Id.layout_toto_winlist_container);
			// The win list stays hidden until UpdateTotoDistribution first fills it, so an empty
			// table is not shown while loading.
			winListContainer.Visibility = ViewStates.Invisible;

			// A restored bundle already holds loaded data, so it is drawn at once. A fresh start
			// waits for the reload in OnResume.
			if (bundle != null)
			{
				totoId = bundle.GetLong(EXTRA_TOTO_ID);
				currentToto = Serializer.BinaryDeserializeObject<TotoItem>(bundle.GetByteArray(EXTRA_TOTO));
				
				UpdateTotoDistribution(currentToto);
			}
			else
			{
				totoId = Intent.GetLongExtra(EXTRA_TOTO_ID, -1);
				currentToto = Serializer.BinaryDeserializeObject<TotoItem>(Intent.GetByteArrayExtra(EXTRA_TOTO));
			}

			UpdateTotoGeneralInfo(currentToto);
		}

		protected override void OnSaveInstanceState(Bundle outState)
		{
			base.OnSaveInstanceState(outState);

			outState.PutByteArray(EXTRA_TOTO, Serializer.BinarySerializeObject(currentToto));
			outState.PutLong(EXTRA_TOTO_ID, totoId);
		}

		protected override async void HandleRefresh(object sender, EventArgs e)
		{
			// The reload runs only while the refresher is not clickable, but the spinner is
			// switched off in either case.
			if (refresher.Clickable == false)
			{
				await HandleReloadAsync();
			}

			refresher.Refreshing = false;
		}

		protected override async void OnResume()
		{
			base.OnResume();
			
			SetAnalyticsScreen(Constants.GA_SCREEN_TOTO_COMPLETED_BETS);

			// Every resume fetches fresh data, including the first one after OnCreate.
			await HandleReloadAsync();
		}

		protected override void OnPause()
		{
			base.OnPause();
		}

		#region .: Http Requests :.

		private async Task HandleReloadAsync()
		{
			try
			{
				// A true result from ClearAsyncOperations (a load was running and is cancelled) stops
				// this reload before any token is created, so nothing is shown or fetched.
				if (ClearAsyncOperations() == true)
				{
					return;
				}

				var cts = new CancellationTokenSource();

				// The source is registered in ctsList so that a later ClearAsyncOperations can
				// cancel this request.
				ctsList.Add(cts);

				var token = cts.Token;

				AdjustRefreshMenuItem();
				ShowLoading();

				try
				{
					var data = await BetsManager.GetTotoBetsListTaskAsync(token, totoId, AuthorizationManager.authToken.Value, LanguageMapper.CurrentLanguage);

					HideLoading();

					// Only an uncancelled source is removed here; a cancelled one is left in
					// ctsList.
					if (token.IsCancellationRequested == false)
					{
						ctsList.Remove(cts);
					}

					AdjustRefreshMenuItem();

					// If the screen is no longer visible, the reply is dropped without touching
					// any views. The finally block still unlocks the refresh item.
					if (isVisible == false)
					{
						return;
					}

					if (token.IsCancellationRequested == false)
					{
						HandleTotoBetsListLoaded(data.Reply, data.Error);
					}

					refresher.Refreshing = false;

					// The refresh item stays locked for three seconds after a load, and the
					// finally block then unlocks it.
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
				// Every exception is logged and swallowed, because the callers are async void
				// handlers where a rethrow would go unobserved.
				LogAnalyticsException(ex);
			}
		}

		private void HandleTotoBetsListLoaded(Dictionary<long, TotoItem> totos, CallError error)
		{
			if (error != null)
			{
				ShowErrorDetails(Resource.String.ERROR_HEADER_GENERAL_DOWNLOAD_DATA,
					error,
					null);

				return;
			}

			// The first entry is used only to choose the column captions. IdSport 1 picks the
			// soccer captions, while any other sport, or an empty dictionary (whose default pair
			// has a null value), picks the others.
			var totoKVPair = totos.FirstOrDefault();

			var toto = totoKVPair.Value;

			using (var textview = FindViewById<TextView>(Resource.Id.textview_string_column_win))
			{
				textview.Text = toto != null && toto.IdSport == 1 ? GetString(Resource.String.CaptionTotoColumnWinSoccer) : GetString(Resource.String.CaptionTotoColumnWinOthers);
			}

			using (var textview = FindViewById<TextView>(Resource.Id.textview_string_column_draw))
			{
				textview.Text = toto != null && toto.IdSport == 1 ? GetString(Resource.String.CaptionTotoColumnDrawSoccer) : GetString(Resource.String.CaptionTotoColumnDrawOthers);
			}

			using (var textview = FindViewById<TextView>(Resource.Id.textview_string_column_lose))
			{
				textview.Text = toto != null && toto.IdSport == 1 ? GetString(Resource.String.CaptionTotoColumnLoseSoccer) : GetString(Resource.String.CaptionTotoColumnLoseOthers);
			}


			// The screen is redrawn only when the reply contains this toto; otherwise the earlier
			// data stays on screen.
			if (totos.ContainsKey(totoId))
			{
				currentToto = totos[totoId];

				UpdateTotoGeneralInfo(currentToto);
				UpdateTotoDistribution(currentToto);
			}
		}
		
		#endregion

		#region .: TotoGeneralInfo :.

		protected void UpdateTotoGeneralInfo(TotoItem toto)
		{
			FindViewById<TextView>(Resource.Id.TournamentTitleTextView).Text = toto.Name;

			// The date is shown as day.month, hour:minute, so 5 March at 14:07 becomes "05.03,
			// 14:07".
			FindViewById<TextView>(Resource.Id.textview_totodate).Text = String.Format("{0}.{1}, {2}:{3}", toto.Date.Day.ToString("00"), toto.Date.Month.ToString("00"), toto.Date.Hour.ToString("00"), toto.Date.Minute.ToString("00"));

			FindViewById<TextView>(Resource.Id.textview_totobetscount).Text = toto.BetsCount.ToString();

			// The "N" format uses the current culture with two decimals and group separators; for
			// example 12500 shows as "12,500.00" under an English culture.
			FindViewById<TextView>(Resource.Id.jackpot_textview).Text = (toto.Jackpot).ToString("N") + " / " + (toto.Pool).ToString("N");
		}

		#endregion

		#region .: TotoDistribution :. 

		protected void UpdateTotoDistribution(TotoItem toto)
		{
			// The championships are drawn first, then the container is made visible, then the win
			// list rows are filled.
			UpdateTotoChamps(toto);

			winListContainer.Visibility = ViewStates.Visible;

			UpdateTotoWinlist(toto);
		}

		private void UpdateTotoChamps(TotoItem toto)
		{
			// The children are copied before RemoveAllViews because, once they are detached,
			// GetChildAt can no longer reach them to dispose them.
			var any = champsLayout.ChildCount;

			View[] views = new View[any];

			for (Int32 i = 0; i < any; i++)
			{
				View v = champsLayout.GetChildAt(i);

				views[i] = v;
			}

			if (champsLayout.ChildCount > 0)
			{
				champsLayout.RemoveAllViews();

				for (Int32 i = 0; i < views.Length; i++)
					views[i].Dispose();
			}

			foreach (TotoChampItem champ in toto.BetChampsList.Values)
			{
				// rowIndex is reset for each championship, so the row striping starts again under
				// every championship header.
				Int32 rowIndex = 0;

				View row = LayoutInflater.Inflate(Resource.Layout.ClosedCouponTotoChampRowLayout, null);

				row.FindViewById<TextView>(Resource.Id.textview_tournament).Text = champ.Name;

				ImageView imageviewSportType = row.FindViewById<ImageView>(Resource.Id.imageview_sport_type);

				try
				{
					// The flag drawable is looked up by the name sn_flag_ followed by the sport
					// id. GetIdentifier returns 0 when no such drawable exists, which selects the
					// fallback image.
					int resourceId = Resources.GetIdentifier(string.Format("sn_flag_{0}", champ.IdSport), "drawable", PackageName);

					if (resourceId > 0)
					{
						imageviewSportType.SetImageResource(resourceId);
					}
					else
					{
						imageviewSportType.SetImageResource(Resource.Drawable._s26_OtherBck);
					}
				}
				finally
				{
					// Only the managed wrapper is disposed here; the image view stays in the row.
					imageviewSportType.Dispose();
				}

				if (SportTypeColors.Color.ContainsKey(champ.IdSport))
				{
					// The stored color is written as eight hex digits in ARGB order, so 0xFF336699
					// becomes "#FF336699".
					row.SetBackgroundColor(Color.ParseColor("#" + SportTypeColors.Color[champ.IdSport].ToString("X8")));
				}
				else
				{
					row.SetBackgroundColor(Color.ParseColor("#555555"));
				}

				champsLayout.AddView(row);

				foreach (TotoBetItem bet in champ.BetsList.Values)
				{
					rowIndex++;

					View betRow = LayoutInflater.Inflate(Resource.Layout.ClosedCouponTotoChampBetRowLayout, null);

					TextView textview;

					textview = betRow.FindViewById<TextView>(Resource.Id.textview_event_number);

					textview.Text = String.Format("{0} {1}", GetString(Resource.String.CaptionTotoEventNumber), bet.Order);

					textview = betRow.FindViewById<TextView>(Resource.Id.textview_totodate);

					textview.Text = String.Format(GetString(Resource.String.CaptionTotoTipDateTimeFormat), bet.Date.ToShortDateString(), bet.Date.Hour.ToString("00"), bet.Date.Minute.ToString("00"));

					textview = betRow.FindViewById<TextView>(Resource.Id.TournamentTitleTextView);

					textview.Text = bet.EventTitle;

					TextView textviewScore = betRow.FindViewById<TextView>(Resource.Id.textview_score);

					textviewScore.Text = bet.Score;

					TextView winTextView = betRow.FindViewById<TextView>(Resource.Id.textview_win);

					TextView drawTextView = betRow.FindViewById<TextView>(Resource.Id.textview_draw);

					TextView loseTextView = betRow.FindViewById<TextView>(Resource.Id.textview_lose);

					// Win codes: 1 highlights win, 2 draw, 3 lose, and 4 highlights all three. Any
					// other value highlights none.
					bool isWinEnabled = bet.Win == 1 || bet.Win == 4;

					bool isDrawEnabled = bet.Win == 2 || bet.Win == 4;

					bool isLoseEnabled = bet.Win == 3 || bet.Win == 4;

					winTextView.Text = String.Format("{0:N}", bet.PWinFirst);

					if (isWinEnabled)
					{
						winTextView.SetBackgroundResource(Resource.Drawable.bl_odd_selected);

						winTextView.SetTextColor(Color.White);

						winTextView.SetTypeface(null, Android.Graphics.TypefaceStyle.Bold);
					}

					drawTextView.Text = String.Format("{0:N}", bet.PWinDraw);

					if (isDrawEnabled)
					{
						drawTextView.SetBackgroundResource(Resource.Drawable.bl_odd_selected);

						drawTextView.SetTextColor(Color.White);

						drawTextView.SetTypeface(null, Android.Graphics.TypefaceStyle.Bold);
					}

					loseTextView.Text = String.Format("{0:N}", bet.PWinSecond);

					if (isLoseEnabled)
					{
						loseTextView.SetBackgroundResource(Resource.Drawable.bl_odd_selected);

						loseTextView.SetTextColor(Color.White);

						loseTextView.SetTypeface(null, Android.Graphics.TypefaceStyle.Bold);
					}

					// rowIndex starts at 1, so the first, third and other odd-numbered bet rows
					// get the Even shape.
					if (rowIndex % 2 != 0)
					{
						betRow.SetBackgroundResource(Resource.Drawable.ClosedCouponOutcomeEvenRowBackgroundShape);
					}
					else
					{
						betRow.SetBackgroundResource(Resource.Drawable.ClosedCouponOutcomeOddRowBackgroundShape);
					}

					champsLayout.AddView(betRow);

					// Every bet row is followed by a one-line separator.
					champsLayout.AddView(TournamentsListSeparatorMethod());
				}
			}
		}

		private View TournamentsListSeparatorMethod()
		{
			var v = new View(this);

			var density = Resources.DisplayMetrics.Density;

			// This converts 1 dp to pixels and rounds to the nearest pixel; at density 2.75 it
			// gives (int)3.25 = 3 px.
			v.SetMinimumHeight((int)(1 * density + 0.5f));

			v.SetBackgroundResource(Resource.Drawable.tournaments_offers_listview_separator);

			return v;
		}

		private void UpdateTotoWinlist(TotoItem toto)
		{
			// The rows are detached and then disposed, the same way as in UpdateTotoChamps.
			var any = winListLayout.ChildCount;

			View[] views = new View[any];

			for (Int32 i = 0; i < any; i++)
			{
				View v = winListLayout.GetChildAt(i);

				views[i] = v;
			}

			if (winListLayout.ChildCount > 0)
			{
				winListLayout.RemoveAllViews();

				for (Int32 i = 0; i < views.Length; i++)
					views[i].Dispose();
			}

			int itemCount = 0;

			foreach (TotoItem.WinList winItem in toto.TotoWinList)
			{
				long countWinItems;
				decimal odd;

				int rowIndex;

				itemCount++;

				View row = LayoutInflater.Inflate(Resource.Layout.ClosedCouponTotoWinRowLayout, null);

				TextView textview;

				countWinItems = winItem.BetsCount;

				textview = row.FindViewById<TextView>(Resource.Id.textview_item_bet_amount);

				textview.Text = countWinItems.ToString();

				odd = winItem.BetSum;

				textview = row.FindViewById<TextView>(Resource.Id.textview_item_bet_odd);

				// BetSum is printed with the default decimal ToString, so it has no fixed number
				// of decimals.
				textview.Text = odd.ToString();

				countWinItems = winItem.EventsCount;

				textview = row.FindViewById<TextView>(Resource.Id.textview_item_events_amount);

				textview.Text = countWinItems.ToString();

				// itemCount 1 gives rowIndex 0 and the Even shape, which matches the striping of
				// the bet rows.
				rowIndex = itemCount % 2 == 0 ? 1 : 0;

				if (rowIndex == 0)
				{
					row.SetBackgroundResource(Resource.Drawable.ClosedCouponOutcomeEvenRowBackgroundShape);
				}
				else
				{
					row.SetBackgroundResource(Resource.Drawable.ClosedCouponOutcomeOddRowBackgroundShape);
				}

				winListLayout.AddView(row);

				winListLayout.AddView(TournamentsListSeparatorMethod());
			}
		}
		
		#endregion


		public override bool OnCreateOptionsMenu(IMenu menu)
		{
			MenuInflater.Inflate(Resource.Menu.Menu_Peripheral, menu);

			// The item is kept so that AdjustRefreshMenuItem can change it when a load starts and
			// ends.
			refreshMenuItem = menu.FindItem(Resource.Id.menu_peripheral_refresh);

			AdjustRefreshMenuItem();

			return base.OnCreateOptionsMenu(menu);
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			switch (item.ItemId)
			{
				case Resource.Id.menu_peripheral_refresh:
					RunOnUiThread(new Action(ReloadFromMenu));
					return true;
				default:
					return base.OnOptionsItemSelected(item);
			}
		}

		private void HandleWonBetsClick(object sender, EventArgs e)
		{
			var intent = new Intent(this, typeof(CompletedTotoWonBets));

			intent.PutExtra(EXTRA_TOTO_ID, totoId);
			// The current toto travels with the id so the next screen has data before it loads its
			// own.
			intent.PutExtra(EXTRA_TOTO, Serializer.BinarySerializeObject(currentToto));

			StartActivity(intent);
			OverridePendingTransition(Resource.Animation.slide_in_left, Resource.Animation.slide_out_left);
		}

		/// <summary>
		/// This wrapper exists because RunOnUiThread takes a void Action, so the awaited reload has
		/// to run inside an async void method.
		/// </summary>
		private async void ReloadFromMenu()
		{
			await HandleReloadAsync();
		}
	}
}
