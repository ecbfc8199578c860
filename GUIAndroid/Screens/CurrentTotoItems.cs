/*
 * Shows one toto round: a header with its name, date, jackpot, pool, bet count and minimum stake,
 * an expandable list of championships and their bets, a stake field and a place-bet button.
 * OnCreate fills the header from the intent, and each OnResume reloads the round through
 * BetsManager. GetTotoList_Completed then stores the matching round in toto, its championships in
 * items, and rebuilds the adapter. Property changes on toto and edits to the stake field re-check
 * the button. HandlePlaceBet sends every bet's chosen outcomes to checkout and either opens the
 * result screen or shows the returned status as an error.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Core.BL.Managers;
using Android.OS;
using Android.Widget;
using Core.BL;
using Serializer = Core.Serializer;
using Core.Utils;
using Core.DL;
using static Core.BL.Managers.BetsManager;
using Android.Views;
using Android.Views.Animations;
using Android.Text;
using Android.Support.V7.Widget;
using XamDroid.ExpandableRecyclerView;
using Android.Graphics;
using Android.Support.V4.Content;
using Java.Lang;

using Math = System.Math;
using Exception = System.Exception;
using Console = System.Console;
using TotoJackpot = Core.BL.TotoItem.JackpotTypeEnum;


namespace GUIAndroid.Screens
{
	[Activity(Label = "", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.KeyboardHidden | ConfigChanges.ScreenSize)]
	public class CurrentTotoItems : SlidingMenuActivity
	{
		/// <summary>
		/// Intent key under which OnCreate reads the serialized TotoItem.
		/// </summary>
		public const string EXTRA_TOTO = "TOTO";

		private IMenuItem login;
		private IMenuItem currency;




		private EditText betAmountText;
		private Button btnPlaceBet;
		private TotoBetsExpandableAdapter mExpandableAdapter;
		private Dictionary<long, TotoChampItem> items = new Dictionary<long, TotoChampItem>();
		private TotoItem toto;
		private string currencySymb = "";
		private RecyclerView mRecyclerView;
		/// <summary>
		/// Despite its name, holds the id of the round to show: read from the "TotoID" extra (-1 if
		/// absent) and saved across recreation.
		/// </summary>
		private long selectionLongPressEnabled;
		private LinearLayout mTotoInfoSection;
		/// <summary>
		/// Source for the load in progress; it is also registered in the shared ctsList so
		/// ClearAsyncOperations can find and cancel it.
		/// </summary>
		private CancellationTokenSource cts;
		private CancellationToken ct;
		/// <summary>
		/// Wraps each championship as an adapter parent row, in dictionary enumeration order; an
		/// empty dictionary gives an empty list.
		/// </summary>
		List<IParentObject> FillMyData(Dictionary<long, TotoChampItem> ps)
		{
			List<IParentObject> parentObjectList = new List<IParentObject>();
			foreach (KeyValuePair<long, TotoChampItem> kvChamp in ps)
			{
				parentObjectList.Add(new THEItem(kvChamp.Value));
			}

			return parentObjectList;
		}

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			SetContentView(Resource.Layout.ActivityTotoItems);
			SetSlidingMenuView(Resource.Layout.sliding_menu_info);
			CreateSlidingMenu(Resource.String.back_menu_info);

			// Built over the still-empty items so the RecyclerView has an adapter, and expansion
			// state can be restored, before any data arrives.
			mExpandableAdapter = new TotoBetsExpandableAdapter(this, FillMyData(items));
			mExpandableAdapter.OnRestoreInstanceState(bundle);
			mExpandableAdapter.ParentAndIconExpandOnClick = true;

			btnPlaceBet = FindViewById<Button>(Resource.Id.btnPlaceBet);

			mRecyclerView = FindViewById<RecyclerView>(Resource.Id.expandable_recyclerview);
			mRecyclerView.SetLayoutManager(new LinearLayoutManager(this));
			mRecyclerView.SetAdapter(mExpandableAdapter);

			// Only on first creation does the intent supply the round; after recreation only the
			// id comes back and OnResume refetches the rest.
			if (bundle == null)
			{
				selectionLongPressEnabled = Intent.GetLongExtra("TotoID", -1);
				// Held in a local, so it only drives the header; the toto field stays null until
				// GetTotoList_Completed assigns it.
				var toto = Serializer.BinaryDeserializeObject<TotoItem>(Intent.GetByteArrayExtra("TOTO"));
				UpdateTotoStatus(toto);
			}
			else
				selectionLongPressEnabled = bundle.GetLong("TotoID");


			btnPlaceBet.Click += HandlePlaceBet;
			betAmountText = FindViewById<EditText>(Resource.Id.editText_Amount);
			betAmountText.AfterTextChanged += betAmountText_AfterTextChanged;
			AdjustCheckoutButtonAvailability();

			(FindViewById<ImageView>(Resource.Id.imgExit)).SetImageResource(Resource.Drawable.toto_exit);
			mTotoInfoSection = FindViewById<LinearLayout>(Resource.Id.TotoInfoSection);
			Utils.TryGetCurrencySymbolByCode(LanguageMapper.CurrentLanguage, AuthorizationManager.accountInfo.IdType, out currencySymb);

			refresher.Enabled = false;
		}

		/// <summary>
		/// Saves the adapter's expansion state and the round id; the round itself is not saved and
		/// is reloaded in OnResume.
		/// </summary>
		protected override void OnSaveInstanceState(Bundle outState)
		{
			Core.Logging.Log("ZENTORA_DOTNET");
			base.OnSaveInstanceState(outState);
			mExpandableAdapter.OnSaveInstanceState(outState);
			outState.PutLong("TotoID", selectionLongPressEnabled);
		}

		protected override async void HandleRefresh(object sender, EventArgs e)
		{
			if (!refresher.Clickable)
				await GetTotoFromWS();

			refresher.Refreshing = false;
		}

		protected async override void OnResume()
		{
			try
			{
				base.OnResume();

				SetAnalyticsScreen("CurrentTotoItems");
				// The info section is shown only to users who are not logged in.
				mTotoInfoSection.Visibility = AuthorizationManager.IsAuthorized ? ViewStates.Gone : ViewStates.Visible;

				// Runs on every resume, so returning to the screen reloads the round and resets
				// the selections (GetTotoList_Completed calls ClearChoice).
				await GetTotoFromWS();

			}
			catch (Exception ex)
			{
				LogAnalyticsException(ex);
			}
		}

		protected override void OnPause()
		{
			base.OnPause();
		}

		private async Task GetTotoFromWS()
		{
			try
			{
				// A load still running is cancelled instead (a second tap stops it); otherwise a
				// load starts. Refresh is disabled at the end either way.
				if (!ClearAsyncOperations())
				{
					ctsList.Add(cts = new CancellationTokenSource());
					ct = cts.Token;

					AdjustRefreshMenuItem();

					try
					{
						LockRefreshItem(true);
						await Task.Delay(3000);

						var data = await BetsManager.GetTotoBetsListTaskAsync(ct, selectionLongPressEnabled,
							AuthorizationManager.authToken.Value, LanguageMapper.CurrentLanguage
						);

						// Only an uncancelled load unregisters its source here; a cancelled one is
						// left for ClearAsyncOperations to handle.
						if (!ct.IsCancellationRequested)
							ctsList.Remove(cts);

						AdjustRefreshMenuItem();

						// A reply that arrives after the screen is hidden, or after cancellation,
						// is dropped, so stale data never replaces what is shown.
						if (!isVisible)
							return;
						if (!ct.IsCancellationRequested)
							GetTotoList_Completed(data.Reply, data.Error);

						refresher.Refreshing = false;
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

			refresher.Enabled = false;
		}

		private async void RefreshToto()
		{
			await GetTotoFromWS();
		}


		/// <summary>
		/// Fills the header views from one round; called from OnCreate with the intent's copy and
		/// after each successful load.
		/// </summary>
		protected void UpdateTotoStatus(TotoItem toto)
		{
			var totoName = FindViewById<TextView>(Resource.Id.txttotoname);
			totoName.Text = toto.Name;

			var statusDate = FindViewById<TextView>(Resource.Id.txtStatusTime);

			// Each part is zero-padded to two digits before going into the resource pattern, e.g.
			// day 5 and minute 7 become "05" and "07".
			var dateTime = string.Format(GetString(Resource.String.ShortDateAndTimeString),
				$"{toto.Date.Day:0#}",
				$"{toto.Date.Month:0#}",
				$"{toto.Date.Hour:0#}",
				$"{toto.Date.Minute:0#}");
			statusDate.Text = dateTime;

			var jackpot = FindViewById<TextView>(Resource.Id.txtJackpot);
			// A calculated jackpot gets the jackpot label in front; NonCalculated shows the bare
			// number. "n2" gives two decimals with group separators.
			var jackpotString = ((TotoJackpot.NonCalculated != toto.JackpotType)
				? GetString(Resource.String.msg_toto_jackpot) + " " + toto.Jackpot.ToString("n2")
				: toto.Jackpot.ToString("n2"));
			jackpot.Text = jackpotString + " " + GetString(Resource.String.kurus_symbol);

			var pool = FindViewById<TextView>(Resource.Id.txtPool);
			pool.Text = toto.Pool.ToString("n2") + " " + GetString(Resource.String.kurus_symbol);

			var betCount = FindViewById<TextView>(Resource.Id.txtBetCount);
			betCount.Text = toto.BetsCount.ToString();

			var minBet = FindViewById<TextView>(Resource.Id.txtmin);
			minBet.Text = toto.MinBet + " " + currencySymb;
		}


		/// <summary>
		/// The button is enabled only when a round is loaded, at least one variant is selected, the
		/// stake parses, and it is at least MinBet. For example, with MinBet 5, "4" disables it and
		/// "5" enables it.
		/// </summary>
		protected void AdjustCheckoutButtonAvailability()
		{
			var canSendBet = false;
			decimal amount;

			if (toto != null && toto.SelectedVariantsCount > 0)
				if (Core.Utils.Utils.CurrencyStringToDecimal(betAmountText.Text, out amount))
				{
					canSendBet = amount >= toto.MinBet;
			}

			btnPlaceBet.Enabled = canSendBet;

			// With 3 variants selected, the label becomes the place-bet text followed by " (3 "
			// plus the variants text and ")".
			if (toto != null && toto.SelectedVariantsCount > 0)
				btnPlaceBet.Text = GetString(Resource.String.btn_place_bet) +
					string.Format(" ({0} {1})", toto.SelectedVariantsCount, GetString(Resource.String.toto_variants));
			else
				btnPlaceBet.Text = GetString(Resource.String.btn_place_bet);
		}


		private void GetTotoList_Completed(Dictionary<long, TotoItem> toto, CallError error)
		{
			if (error == null)
			{
				items.Clear();

				// The sport of the first returned round picks the titles: IdSport 1 uses the
				// sport_1 strings. Any other id, or an empty reply where FirstOrDefault yields a
				// null Value, uses the sport_5 strings.
				var t = toto.FirstOrDefault();
				FindViewById<TextView>(Resource.Id.txttotoname).Text = (t.Value != null) && t.Value.IdSport == 1 ?
					GetString(Resource.String.FootballString) : GetString(Resource.String.msg_channel_name_for_sport_5);
				FindViewById<TextView>(Resource.Id.txtStatusTitle).Text = (t.Value != null) && t.Value.IdSport == 1 ?
					GetString(Resource.String.msg_toto_name_in_the_current_list_for_sport_1) : GetString(Resource.String.msg_toto_name_in_the_current_list_for_sport_5);
				FindViewById<TextView>(Resource.Id.txtJackpotTitle).Text = (t.Value != null) && t.Value.IdSport == 1 ?
					GetString(Resource.String.msg_game_day_for_sport_1) : GetString(Resource.String.msg_game_day_for_sport_5);
				FindViewById<TextView>(Resource.Id.txtPriceTitle).Text = (t.Value != null) && t.Value.IdSport == 1 ?
					GetString(Resource.String.msg_minute_for_sport_1) : GetString(Resource.String.msg_minute_for_sport_5);

				// If the reply lacks the requested id, items stays cleared and toto keeps its
				// previous value, so the empty hint appears below.
				if (toto.ContainsKey(selectionLongPressEnabled))
				{
					this.toto = toto[selectionLongPressEnabled];

					// Subscribed on the newly returned object, so MinBet changes and selection
					// changes re-check the button.
					this.toto.PropertyChanged += TotoPropertyChanged;
					this.toto.ClearChoice();

					UpdateTotoStatus(this.toto);
					// items now refers to the round's own championship dictionary, which
					// HandlePlaceBet later reads for the selections.
					items = toto[selectionLongPressEnabled].BetChampsList;
				}

				HideHint();
				if (items.Count < 1) ShowHint(Resource.String.msg_phone_toto_is_empty);

				// The adapter is replaced rather than updated, so rows always match the new items.
				mExpandableAdapter = new TotoBetsExpandableAdapter(this, FillMyData(items));
				mExpandableAdapter.ParentAndIconExpandOnClick = true;
				mRecyclerView.SetAdapter(mExpandableAdapter);
				// Clicks each parent row in turn; with ParentAndIconExpandOnClick set, this
				// toggles each championship's expansion.
				for (var i = 0; i < mExpandableAdapter.ItemCount; i++)
					mExpandableAdapter.OnParentItemClickListener(i);

				mExpandableAdapter.NotifyDataSetChanged();
			}
			else
				ShowErrorDetails(Resource.String.msg_phone_toto_didnt_contain_event, error, null);

			// Runs after both success and error, so menu visibility follows whatever items now
			// holds.
			AdjustMenuOptions();
		}

		#region Menu Events

		public override bool OnCreateOptionsMenu(IMenu menu)
		{
			MenuInflater.Inflate(Resource.Menu.CurrentTotoItemsMenu, menu);
			login = menu.FindItem(Resource.Id.miLogin);
			currency = menu.FindItem(Resource.Id.miSelectCurrency);
			refreshMenuItem = menu.FindItem(Resource.Id.miRefresh);

			AdjustMenuOptions();
			AdjustRefreshMenuItem();


			return base.OnCreateOptionsMenu(menu);
		}
		/// <summary>
		/// The null checks cover loads that finish before OnCreateOptionsMenu has found the items.
		/// Both items appear only for a logged-in user when at least one championship is loaded.
		/// </summary>
		void AdjustMenuOptions()
		{
			var hasData = items.Count > 0;
			if (login != null) login.SetVisible(AuthorizationManager.IsAuthorized && hasData);
			if (currency != null) currency.SetVisible(AuthorizationManager.IsAuthorized && hasData);
		}
		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			switch (item.ItemId)
			{
				case Resource.Id.miRefresh:
					// Goes through the same load path as a resume; a tap during a running load
					// goes to ClearAsyncOperations instead.
					RunOnUiThread(RefreshToto);
					return true;
				case Resource.Id.miSelectCurrency:
					Core.Logging.Log("ClearChoice");
					// This item clears every selection on the round, then the button state and
					// rows are refreshed to match.
					toto.ClearChoice();
					AdjustCheckoutButtonAvailability();
					mExpandableAdapter.NotifyDataSetChanged();
					return true;
				case Resource.Id.miLogin:
					Core.Logging.Log("http://prelive-mobile.bwin.com/Clients/TotoClients.asmx");
					// This item fills in random selections, followed by the same refresh of button
					// and rows.
					toto.RandomChoice();
					AdjustCheckoutButtonAvailability();
					mExpandableAdapter.NotifyDataSetChanged();
					return true;
				default:
					return base.OnOptionsItemSelected(item);
			}
		}

		private void TotoPropertyChanged(object sender, PropertyChangedEventArgs args)
		{
			var propertyName = args.PropertyName;
			// Only a MinBet change touches the minimum label; every property change re-checks the
			// button, since selection counts also change.
			if (propertyName == "MinBet")
				FindViewById<TextView>(Resource.Id.txtmin).Text = toto.MinBet + " " + currencySymb;

			AdjustCheckoutButtonAvailability();
		}
		#endregion

		private void betAmountText_AfterTextChanged(object sender, AfterTextChangedEventArgs args)
		{
			AdjustCheckoutButtonAvailability();
		}
		async void HandlePlaceBet(object sender, EventArgs e)
		{
			try
			{
				// Every bet in every championship must have at least one outcome checked. With 14
				// bets and 13 checked, the counts differ and an error is shown.
				if (items.Values.SelectMany(_ => _.BetsList.Values).Count(_ => _.IsFirstChecked || _.IsDrawChecked || _.IsSecondChecked) !=
					items.Values.SelectMany(_ => _.BetsList.Values).Count())
				{
					ShowErrorDetails(Resource.String.msg_toto_account_screen_title, Resources.GetString(Resource.String.allbetsarenotselected));
					return;
				}

				// An unparsable stake returns silently; the button is normally disabled in that
				// case anyway.
				if (!Core.Utils.Utils.CurrencyStringToDecimal(betAmountText.Text, out var NetBalanceAmount))
					return;

				var progressDialog = ProgressDialog.Show(this, GetString(Resource.String.payment_loading),
					GetString(Resource.String.please_wait), true);
				try
				{
					// Sends all bet ids plus one id array per outcome; a bet with two outcomes
					// checked appears in both arrays. CancellationToken.None keeps refreshes from
					// cancelling a checkout.
					var data = await BetsManager.CheckoutTotoTaskAsync(CancellationToken.None, selectionLongPressEnabled,
						NetBalanceAmount,
						items.Values.SelectMany(_ => _.BetsList.Values).Select(_ => _.Id).ToArray(),
						items.Values.SelectMany(_ => _.BetsList.Values).Where(_ => _.IsFirstChecked).Select(_ => _.Id)
							.ToArray(),
						items.Values.SelectMany(_ => _.BetsList.Values).Where(_ => _.IsDrawChecked).Select(_ => _.Id)
							.ToArray(),
						items.Values.SelectMany(_ => _.BetsList.Values).Where(_ => _.IsSecondChecked).Select(_ => _.Id)
							.ToArray(),
						AuthorizationManager.authToken.Value, toto.Hash,
						LanguageMapper.CurrentLanguage
					);

					// Dismissed here on a normal return. If the call throws, the catch below
					// dismisses it and shows an error.
					progressDialog.Dismiss();

					if (data.Error == null)
					{
						switch (data.TotoStatus)
						{
							case TotoCheckoutCompletedEventArgs.Status.OK:
								// On success, the stake (as double) and the serialized round go to
								// the result screen, and ClearTop/ReorderToFront reuse an existing
								// instance of it.
								var intent = new Intent(this, typeof(TotoCheckoutCompleted));
								intent.PutExtra(TotoCheckoutCompleted.EXTRA_SUM, (double)NetBalanceAmount);
								intent.PutExtra(TotoCheckoutCompleted.EXTRA_ITEMS, Serializer.BinarySerializeObject(toto));
								OverridePendingTransition(Resource.Animation.anim_slide_out_request,
									Resource.Animation.anim_slide_in_request);
								StartActivity(intent.AddFlags(ActivityFlags.ReorderToFront).AddFlags(ActivityFlags.ClearTop));
								return;
							case TotoCheckoutCompletedEventArgs.Status.BalanceExeeded:
								data.StatusString = GetString(Resource.String.msg_totoconnect_balance_does_not_match);
								break;
							case TotoCheckoutCompletedEventArgs.Status.BelCurrencyIsNotAvailable:
								data.StatusString = GetString(Resource.String.msg_toto_currency_is_not_available);
								break;
							case TotoCheckoutCompletedEventArgs.Status.BetsCountLessThan14:
								data.StatusString = GetString(Resource.String.msg_toto_too_few_choosen_events);
								break;
							case TotoCheckoutCompletedEventArgs.Status.BettingStoped:
								data.StatusString = GetString(Resource.String.msg_toto_betting_disabled_for_this_toto);
								break;
							case TotoCheckoutCompletedEventArgs.Status.GuestAccount:
								data.StatusString = GetString(Resource.String.msg_hint_for_deBickAccount);
								break;
							case TotoCheckoutCompletedEventArgs.Status.SumUnderflow:
								data.StatusString = GetString(Resource.String.msg_toto_this_value_not_available);
								break;
							case TotoCheckoutCompletedEventArgs.Status.TechnicalError:
								data.StatusString = GetString(Resource.String.msg_toto_calculation_error);
								break;
							default:
								// An unmapped status shows the generic host error with its numeric
								// value, e.g. "...Status:12".
								data.StatusString = GetString(Resource.String.host_error) + ". Status:" + (int)data.TotoStatus;
								break;
						}

						ShowErrorDetails(Resource.String.msg_toto_account_screen_title, data.StatusString, null);
					}
					else
						ShowErrorDetails(Resource.String.msg_toto_account_screen_title, data.Error, null);
				}
				catch (Exception ex)
				{
					Console.WriteLine(ex);
					progressDialog.Dismiss();
					ShowErrorDetails(Resource.String.msg_toto_account_screen_title, GetString(Resource.String.host_error));
				}
			}
			catch (Exception ex)
			{
				// Catches failures outside the checkout call, such as showing the progress dialog.
				LogAnalyticsException(ex);
			}
		}

		protected override void OnDrawerOpened(object sender, ActionBarDrawerEventArgs e)
		{
			base.OnDrawerOpened(sender, e);
			// Both items are hidden while the drawer is open; OnDrawerClosed restores them through
			// AdjustMenuOptions.
			login.SetVisible(false);
			currency.SetVisible(false);
		}

		protected override void OnDrawerClosed(object sender, ActionBarDrawerEventArgs e)
		{
			base.OnDrawerClosed(sender, e);
			AdjustMenuOptions();
		}

		/// <summary>
		/// Parent row for the expandable adapter. Its children are the championship's bets, added
		/// in the order the bets dictionary enumerates them. BetsList is assigned rather than
		/// copied, so the wrapper and the source championship share one dictionary.
		/// </summary>
		private class THEItem : TotoChampItem, IParentObject
		{
			private List<object> childObjectList;

			public THEItem(TotoChampItem champ) : base(champ.Id)
			{
				BetsList = champ.BetsList;
				Name = champ.Name;
				IdSport = champ.IdSport;
				childObjectList = new List<object>();
				foreach (KeyValuePair<long, TotoBetItem> kvBet in champ.BetsList)
				{
					childObjectList.Add(kvBet.Value);
				}
			}

			List<object> IParentObject.ChildObjectList
			{
				get { return childObjectList; }
				set { childObjectList = value; }
			}
		}
	}
}
