using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Core.BL;
using Core.BL.Lines;
using Core.BL.Managers;
using XamDroid.ExpandableRecyclerView;

namespace GUIAndroid.Screens
{
	/// <summary>
	/// The members of LiveBetsEventValuesFragment that the other pieces use: its fields, the event
	/// header and clock, its lifecycle, and the list built from the event that the Snapshot piece
	/// finds in the snapshot.
	/// </summary>
	public partial class LiveBetsEventValuesFragment : LiveFragment
	{
		/// <summary>The token source of the refreshes queued by a pull; a new one on every resume.</summary>
		System.Threading.CancellationTokenSource refreshCancellation;
		/// <summary>The cart, quick bet and filter menu items.</summary>
		IMenuItem cartMenuItem;
		IMenuItem quickBetMenuItem;
		IMenuItem filterMenuItem;
		/// <summary>The event clock.</summary>
		TextView clockTextView;
		/// <summary>Whether quick bets are on, and the sum the quick bet dialog set, which a quick bet stakes.</summary>
		bool bgl;
		decimal bgm;
		/// <summary>The first payload of the event, into which the later ones are merged.</summary>
		SportTypePayloadCompletedEventArgs Snapshot;
		InteriorType interiorType;

		public override void OnViewCreated(View view, Bundle savedInstanceState)
		{
			base.OnViewCreated(view, savedInstanceState);
			clockTextView = view.FindViewById<TextView>(Resource.Id.EventValuesClockTextView);
		}

		private String GetClock(SportEvent ev)
		{
			if (ev.TimeType == SportEvent.TimeTypesEnum.Hidden)
			{
				return "";
			}

			switch (ev.TimeType)
			{
				case SportEvent.TimeTypesEnum.Fixed:
					// Minute-only events show the reported minute with the short unit, not a
					// running clock.
					return ev.CurrentMinute + GetString(Resource.String.MinuteShort);
				default:
					var timerStart = ev.StartTimeStamp;
					// Year 1 is DateTime's default, meaning no start stamp was received; the clock
					// is then left blank.
					if (timerStart.Year != 1)
					{
						// Server time is approximated by subtracting the stored shift from the
						// local clock, then the current minute is added before measuring from the
						// start stamp.
						var currentTime = DateTime.Now.AddSeconds(-BetsManager.TimeShift);
						currentTime = currentTime.AddMinutes(ev.CurrentMinute);
						var span = (currentTime - ev.StartTimeStamp);
						// Total minutes may exceed 59, so a 75-minute span reads "75:xx" rather
						// than wrapping into hours.
						return string.Format("{0:00}:{1:00}", (int)span.TotalMinutes, span.Seconds.ToString("00"));
					}
					else
						return "";
			}
		}

		protected override void HandleRefresh(object sender, EventArgs e)
		{
			// Both tasks use the same token, so a stop that cancels it prevents queued refreshes
			// from starting.
			Task.Factory.StartNew(() => refreshEvents(), refreshCancellation.Token);
			Task.Factory.StartNew(() => eventTimer.Enabled = true, refreshCancellation.Token);
			FindEventDataInSnapshot();
		}

		public override void OnResume()
		{
			// A fresh token source is needed on each resume because stopping cancels and drops the
			// previous one.
			refreshCancellation = new System.Threading.CancellationTokenSource();
			eventTimer.Enabled = true;
			base.OnResume();
			// The quick bet's result and error reach the screen while it shows (OnPause unregisters).
			var filter = new IntentFilter(GUIAndroidService.CheckoutService.ACTION_CHECKOUT_QUICK_BET_COMPLETED);
			filter.AddAction(GUIAndroidService.CheckoutService.ACTION_SHOW_ERROR_MESSAGE);
			Android.Support.V4.Content.LocalBroadcastManager.GetInstance(Android.App.Application.Context).RegisterReceiver(checkoutResultReceiver, filter);
			// The event is asked for here, where its id is known, on every return to the screen, as a
			// refresh from the menu asks for it.
			Activity.RunOnUiThread(() => refreshEvents());
		}

		public override void OnPause()
		{
			base.OnPause();
			HybridCartManager.CartChanged -= UpdateCartData;
			Android.Support.V4.Content.LocalBroadcastManager.GetInstance(Android.App.Application.Context).UnregisterReceiver(checkoutResultReceiver);
			// The timer stops while hidden so the clock does not tick on an invisible view.
			eventTimer.Enabled = false;
		}

		public override void OnStop()
		{
			if (refreshCancellation != null)
			{
				// Cancelling before clearing lets pending refresh tasks see the cancellation.
				refreshCancellation.Cancel();
				refreshCancellation = null;
			}
			if (quickBetConfirmation != null)
			{
				quickBetConfirmation.Dismiss();
				quickBetConfirmation = null;
			}
			base.OnStop();
		}

		private void UpdateCartData()
		{
			// Cart events can arrive after detachment, when Activity is no longer usable.
			if (!IsAdded)
				return;

			Activity.RunOnUiThread(AdjustNumberOfBetslip);
		}

		/// <summary>
		/// The quick bet and cart items follow the user's state after the menu changes.
		/// </summary>
		private void updateMenuItems()
		{
			showQuickBetIndicator();
			AdjustNumberOfBetslip();
		}

		/// <summary>
		/// Shows the event found in the snapshot: the header, then its markets, marked against the
		/// odds shown before and filtered by the selected bet types. The groups are expanded once, on
		/// the first non-empty list.
		/// </summary>
		private async Task RefreshContent(SportEvent sportEvent)
		{
			try
			{
				ShowEventInfo(sportEvent);

				if (SportEvent != null && SportEvent != sportEvent)
				{
					await Task.Run(() => BetsManager.DetermineChanges(SportEvent.MainCoefficients, sportEvent.MainCoefficients));
					await Task.Run(() => BetsManager.DetermineChanges(SportEvent.ExtraCoefficients, sportEvent.ExtraCoefficients));
				}

				betCoefficientGroups.Clear();
				if (sportEvent.MainCoefficients.Count > 0)
					CommonBetsEventValuesWrapper.GenerateList(betCoefficientGroups, sportEvent.MainCoefficients, true);
				if (sportEvent.ExtraCoefficients.Count > 0)
					CommonBetsEventValuesWrapper.GenerateList(betCoefficientGroups, sportEvent.ExtraCoefficients, sportEvent.MainCoefficients.Count < 1);

				var selected = (Activity as LiveBetsEventValuesScreen)?.selectedVisualGroups;
				coefficientsListAdapter.SetData(selected != null && selected.Length > 0 ? betCoefficientGroups.Where(groupIdsHasIntersectionWithSelected).ToList() : betCoefficientGroups);
				coefficientsListAdapter.NotifyDataSetChanged();
				if (isLoading && coefficientsListAdapter.ItemCount > 0)
				{
					coefficientsListAdapter.ExpandAllParents();
					isLoading = false;
				}

				SportEvent = sportEvent;
			}
			catch (Exception exc)
			{
				LogAnalyticsException(exc);
			}
		}

		private void ShowEventInfo(SportEvent ev)
		{
			if (View == null)
				return;

			TextView tvRO = View.FindViewById<TextView>(Resource.Id.TextView_StatusIsOnline);
			if (tvRO != null)
				tvRO.Visibility = ev.IsOnline ? ViewStates.Visible : ViewStates.Gone;

			bool showEn = Android.Preferences.PreferenceManager.GetDefaultSharedPreferences(this.Context).GetBoolean("SHOW_EN_LANG_2", true);

			var ts = this.View.FindViewById<TextView>(Resource.Id.textView_liveBets_eventTime);
			if (ts != null)
			{
				ts.Text = ev.TimeName;
				ts.Visibility = !String.IsNullOrWhiteSpace(ev.TimeName) && showEn ? ViewStates.Visible : ViewStates.Gone;
			}

			TextView tvEventName;

			tvEventName = View.FindViewById<TextView>(Resource.Id.textView_liveBets_homeTeam);
			if (ev.CurrentGivesStatus != SportEvent.CurrentGivesStatusEnum.Ht)
			{
				tvEventName.Text = ev.Home;
			}
			else
			{
				// The mark flags the team that is currently serving.
				tvEventName.Text = "🔴" + ev.Home;
			}

			tvEventName = View.FindViewById<TextView>(Resource.Id.textView_liveBets_awayTeam);
			if (ev.CurrentGivesStatus != SportEvent.CurrentGivesStatusEnum.At)
			{
				tvEventName.Text = ev.Away;
			}
			else
			{
				tvEventName.Text = "🔴" + ev.Away;
			}

			// With both team names blank the whole event name goes into the away slot, overwriting
			// whatever was written there just above.
			if (string.IsNullOrWhiteSpace(ev.Home) && string.IsNullOrWhiteSpace(ev.Away))
			{
				tvEventName.Text = ev.Name;
			}

			tvEventName = View.FindViewById<TextView>(Resource.Id.textView_liveBets_eventScore);
			if (string.IsNullOrWhiteSpace(ev.Score))
			{
				tvEventName.Visibility = ViewStates.Gone;
			}
			else
			{
				tvEventName.Visibility = ViewStates.Visible;
				tvEventName.Text = ev.Score;

				// The animation fires only when the shown event differs from the held one, so
				// callers must assign the held event after calling this if they want a change to
				// animate.
				if (SportEvent != null && SportEvent.Score != ev.Score && (int) global::Android.OS.Build.VERSION.SdkInt >= 11)
				{
					betsEventScoreAnimator.Start();
				}
			}

			tvEventName = View.FindViewById<TextView>(Resource.Id.textView_liveBets_eventIntermediateScore);
			if (string.IsNullOrWhiteSpace(ev.IntermediateScores))
			{
				tvEventName.Visibility = ViewStates.Gone;
			}
			else
			{
				tvEventName.Visibility = ViewStates.Visible;
				tvEventName.Text = string.Format(Activity.GetString(Resource.String.IntermediateScoresLabel), ev.IntermediateScores);

				if (SportEvent != null && SportEvent.IntermediateScores != ev.IntermediateScores && (int) global::Android.OS.Build.VERSION.SdkInt >= 11)
				{
					betsEventIntermediateScoreAnimator.Start();
				}
			}

			tvEventName = View.FindViewById<TextView>(Resource.Id.textView_liveBets_eventAdditionalScores);
			if (string.IsNullOrWhiteSpace(ev.AdditionalScore))
			{
				tvEventName.Visibility = ViewStates.Gone;
			}
			else
			{
				tvEventName.Visibility = ViewStates.Visible;
				tvEventName.Text = ev.AdditionalScore;

				if (SportEvent != null && SportEvent.AdditionalScore != ev.AdditionalScore && (int) global::Android.OS.Build.VERSION.SdkInt >= 11)
				{
					eventAdditionalScoreAnimator.Start();
				}
			}

			tvEventName = View.FindViewById<TextView>(Resource.Id.textView_liveBets_scores);
			// The shared score row stays visible while either the score or the intermediate scores
			// have text.
			if (string.IsNullOrWhiteSpace(ev.Score) && string.IsNullOrWhiteSpace(ev.IntermediateScores))
			{
				tvEventName.Visibility = ViewStates.Gone;
			}
			else
			{
				tvEventName.Visibility = ViewStates.Visible;
			}

			var tvdatetimetop = View.FindViewById<TextView>(Resource.Id.textView_dateTime);
			tvdatetimetop.Text = string.Format(Activity.GetString(Resource.String.LiveBetsEventDateTimeFormat), ev.BeginTime.Hour.ToString(Activity.GetString(Resource.String.LessThenTenNumberFormat)), ev.BeginTime.Minute.ToString(Activity.GetString(Resource.String.LessThenTenNumberFormat)));

			clockTextView.Text = GetClock(ev);
			clockTextView.Visibility = !string.IsNullOrWhiteSpace(clockTextView.Text) ? ViewStates.Visible : ViewStates.Gone;

			TextView tvEventComment = View.FindViewById<TextView>(Resource.Id.textView_liveBets_eventComment);
			// Comment and TV channel are joined with " - ", skipping blank parts, so either may be
			// shown alone.
			var list = new System.Collections.Generic.List<string>() { ev.Comment, ev.TvChannel };

			string str = String.Join(" - ", list.Where(v => !string.IsNullOrWhiteSpace(v)));

			if (!string.IsNullOrWhiteSpace(str))
			{
				tvEventComment.Visibility = ViewStates.Visible;
				tvEventComment.Text = str;
			}
			else
			{
				tvEventComment.Visibility = ViewStates.Gone;
			}

			View viewBetsGroupAdditionalTime = this.View.FindViewById<View>(Resource.Id.viewLiveBetsAdditionalPeriodTime);
			// Layouts without the added-time block end here, after all other fields are already
			// set.
			if (viewBetsGroupAdditionalTime == null)
				return;
			// Added time is shown only when positive; zero or negative hides the block.
			if (ev.AdditionalTime > 0L)
			{
				viewBetsGroupAdditionalTime.Visibility = ViewStates.Visible;
				TextView view = viewBetsGroupAdditionalTime.FindViewById<TextView>(Resource.Id.viewLiveBetsAdditionalPeriodTimeLabel);
				if (view == null)
					return;
				view.Text = string.Format(this.Activity.Resources.GetString(Resource.String.LiveBetsEventAdditionalPeriodTimeFormat), (object) ev.AdditionalTime, (object) this.Activity.Resources.GetString(Resource.String.MinuteShort));
			}
			else
			{
				viewBetsGroupAdditionalTime.Visibility = ViewStates.Gone;
			}
		}

		/// <summary>
		/// Forgets the quick bet confirmation once it is dismissed, however it was closed.
		/// </summary>
		public class DialogOnDismissListener : Java.Lang.Object, IDialogInterfaceOnDismissListener
		{
			public LiveBetsEventValuesFragment _owner;

			public void OnDismiss(IDialogInterface dialog)
			{
				_owner.quickBetConfirmation = null;
			}
		}
	}
}
