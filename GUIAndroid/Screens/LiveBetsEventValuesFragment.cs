/*
 * Shows the betting coefficients of one sport event inside a live screen and places quick bets on
 * a tapped coefficient. The event arrives serialized in the fragment arguments or comes back from
 * saved state, and its parent ids, region name, flag and sport colour fill the header. A tap on an
 * active coefficient is checked against the stored minimum bet and, for non-VIP users, a threshold
 * of 150 that may require confirmation; then a quick-bet checkout is sent to CheckoutService while
 * a progress dialog is shown. The CheckoutResultReceiver built in OnCreate reports back through
 * the checkout handlers, which dismiss that dialog. loadLinesInternal finds the event's line by
 * interiorType and refreshes SportEvent from SportsManager, waiting up to 3000 ms per request.
 */
using System;
using System.Threading.Tasks;
using System.Timers;
using System.Threading;
using Android.App;
using Android.Animation;
using Android.Content;
using Android.OS;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Support.Design.Widget;
using Android.Support.V4.Widget;
using Android.Text.Method;
using Android.Text.Style;
using Android.Util;
using Android.Views;
using Android.Widget;
using XamDroid.ExpandableRecyclerView;
using System.Threading;
using System.Collections.Generic;

using Core.BL;
using Core.BL.Lines;
using Core.BL.Lines.LinesManager;
using Core.BL.Lines.Lines;

using Core.Utils;
using Core.DL;

using Core.BL.Managers;
using Core.BL.HybridCart;
using static Core.BL.CommonForm;
using GUIAndroid.Screens;
using Serializer = Core.Serializer;

namespace GUIAndroid.Screens
{
    public partial class LiveBetsEventValuesFragment : LiveFragment
    {
        /// <summary>
        /// Current event; filled from arguments or saved state in OnCreateView, and replaced or
        /// updated by loadLinesInternal when a fresh copy is retrieved.
        /// </summary>
        private SportEvent SportEvent;
        /// <summary>
        /// Recreated on every accepted coefficient tap; its token is handed to Task.Run when the
        /// quick bet is scheduled.
        /// </summary>
        private CancellationTokenSource InstantBetCancel;

        bool isLoading;
        protected ValueAnimator betsEventScoreAnimator;
        protected ValueAnimator betsEventIntermediateScoreAnimator;
        protected ValueAnimator eventAdditionalScoreAnimator;
        protected CheckoutResultReceiver checkoutResultReceiver;
        protected Android.Support.V7.App.AlertDialog quickBetConfirmation;

        private ProgressDialog progressdialog;

        List<IParentObject> betCoefficientGroups;
        RecyclerView recyclerView;
        RecyclerView.LayoutManager layoutManager;
        CoefficientsExpandableAdapter coefficientsListAdapter;
        FloatingActionButton favoriteFloatingButton;
        FloatingActionButton betAllCoefficientsButton;
        FloatingActionButton removeAllCoefficientsButton;
        View betAllCoefficientsDivider;
        long sportTypeId;
        long regionId;
        long eventId;
        IMenuItem favoriteMenuItem;
        IMenuItem updateMenuItem;
        IMenuItem betAllCoefficientsMenuItem;
        SemaphoreSlim oneAtATime;
        System.Timers.Timer eventTimer;
        RelativeLayout ErrorRelativeLayout;
        TextView ErrorText;
        ImageButton StatIndicator;
        bool isVip;
        /// <summary>
        /// Minimum allowed value from local settings, rounded to two decimals; zero means no
        /// minimum is enforced in onCoefficientClicked.
        /// </summary>
        decimal minBet;
        SportTypePayloadCompletedEventArgs sportTypePayloadArgs;
        public static LiveBetsEventValuesFragment NewInstance(SportEvent sportEvent)
        {
            // The event travels as a binary-serialized byte array under the same key that
            // OnCreateView reads and OnSaveInstanceState writes, so all three must keep that key
            // in step.
            LiveBetsEventValuesFragment liveBetsEventScoresFragment = new LiveBetsEventValuesFragment { Arguments = new Bundle() };
            liveBetsEventScoresFragment.Arguments.PutByteArray("live_bets_sportEvent_ARG", Serializer.BinarySerializeObject(sportEvent));
            return liveBetsEventScoresFragment;
        }

        public override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // The receiver's events feed the three checkout handlers below, which are the only
            // places in this class that dismiss the progress dialog opened for a quick bet.
            checkoutResultReceiver = new CheckoutResultReceiver();
            checkoutResultReceiver.CheckoutProgressChanged += OnCheckoutProgressChanged;
            checkoutResultReceiver.CheckoutCompleted += OnCheckoutCompleted;
            checkoutResultReceiver.Error += OnCheckoutError;
            // Lets the fragment contribute items to the activity's options menu.
            HasOptionsMenu = true;
        }

        public void OnCheckoutCompleted(bool result, String message, HybridCart items, HybridCartManager.CheckoutParameters checkoutParameters)
        {
            // Only a successful checkout opens the completion screen, passing the cart as JSON and
            // the parameters in binary form; the progress dialog is dismissed either way.
            if (result)
            {
                var intent = new Intent(Activity, typeof(Screens.CommonCartCheckoutCompleted));
                intent.PutExtra("CheckoutedItems", Newtonsoft.Json.JsonConvert.SerializeObject(items));
                intent.PutExtra("CheckoutParameters", Serializer.BinarySerializeObject(checkoutParameters));
                StartActivity(intent);
                Activity.OverridePendingTransition(Resource.Animation.slide_enter_to_left, Resource.Animation.slide_exit_to_left);
            }
            progressdialog.Dismiss();
        }

        public void OnCheckoutProgressChanged(CommonCheckoutedItems checkoutedItems, CartManager.CheckoutProgress progress)
        {
            // Progress reports also open the completion screen, here with the checked-out items
            // under the "CheckedOutItems" key, and close the progress dialog.
            var intent = new Intent(Activity, typeof(Screens.CommonCartCheckoutCompleted));
            intent.PutExtra("CheckedOutItems", Serializer.BinarySerializeObject(checkoutedItems));

            StartActivity(intent);
            Activity.OverridePendingTransition(Resource.Animation.slide_enter_to_left, Resource.Animation.slide_exit_to_left);
            progressdialog.Dismiss();
        }

        public void OnCheckoutError(string title, string details, CallError error)
        {
            // The dialog is closed first so the error details show on a clear screen; the host
            // activity is expected to be an ErrorDialogActivity, and the error report is passed
            // only when an error object is given.
            progressdialog.Dismiss();

            {
                if (error != null)
                {
                    (Activity as ErrorDialogActivity).ShowErrorDetails(title, details, error.ErrorReport);
                }
                else
                {
                    (Activity as ErrorDialogActivity).ShowErrorDetails(title, details);
                }
            }
        }

        protected override void OnAutorefresh(object sender, ElapsedEventArgs args)
        {
            // The timer fires on a thread-pool thread, so the tick is marshalled to the UI thread,
            // and skipped once the fragment has no activity.
            if (Activity != null)
            {
                Activity.RunOnUiThread(() => refreshCurrentTimeTimer_Tick(sender, args));
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.LiveBetsEventValuesFragment, container, false);
            // A saved state wins over the arguments; the arguments are read only when nothing was
            // saved and the field is still empty.
            if (savedInstanceState != null)
            {
                byte[] data = savedInstanceState.GetByteArray("live_bets_sportEvent_ARG");
                if (data != null)
                    SportEvent = Serializer.BinaryDeserializeObject<SportEvent>(data);
            }
            else if (SportEvent == null)
                SportEvent = Serializer.BinaryDeserializeObject<SportEvent>(Arguments.GetByteArray("live_bets_sportEvent_ARG"));
            oneAtATime = new SemaphoreSlim(1);

            ErrorText = view.FindViewById<TextView>(Resource.Id.EventValuesErrorTextView);
            StatIndicator = view.FindViewById<ImageButton>(Resource.Id.EventValuesStatButton);
            // The statistics button is hidden when there is no event or it has no statistics link.
            StatIndicator.Visibility = SportEvent == null || String.IsNullOrEmpty(SportEvent.StatLink) ? ViewStates.Gone : ViewStates.Visible;

            {
                StatIndicator.Click += OnStatsClick;
                // The event's parent is treated as the region and the parent's parent as the sport
                // type; these ids drive the flag and colour lookups below.
                this.regionId = SportEvent.Parent.Id;
                this.eventId = SportEvent.Id;
                this.sportTypeId = SportEvent.Parent.Parent.Id;

                view.FindViewById<TextView>(Resource.Id.EventValuesTitleTextView).Text = SportEvent.Parent.Name;
                ErrorRelativeLayout = view.FindViewById<RelativeLayout>(Resource.Id.EventValuesErrorLayout);
                ImageView eventFlagImageView = view.FindViewById<ImageView>(Resource.Id.EventValuesFlagImageView);
                // Looks up a drawable named after the sport type id, e.g. sport type 5 gives
                // "flag_5"; GetIdentifier returns 0 when no such drawable exists, which selects
                // the no_flag fallback.
                int sportFlagResId = base.Resources.GetIdentifier(string.Format("flag_{0}", this.sportTypeId), "drawable", Activity.PackageName);
                if (sportFlagResId > 0)
                {
                    eventFlagImageView.SetImageResource(sportFlagResId);
                }
                else
                {
                    eventFlagImageView.SetImageResource(Resource.Drawable.no_flag);
                }

                LinearLayout leftHeaderLayout = view.FindViewById<LinearLayout>(Resource.Id.EventValuesSubTitleLayout);
                // The stored colour is written as hex after a "#", e.g. 0xFF00AA00 becomes
                // "#FF00AA00" for ParseColor; sport types with no entry keep the layout's default
                // background.
                if (SportTypeColors.Color.ContainsKey(this.sportTypeId))
                    leftHeaderLayout.SetBackgroundColor(Android.Graphics.Color.ParseColor("#" + SportTypeColors.Color[this.sportTypeId].ToString("X")));
            }

            eventTimer = new System.Timers.Timer();
            // Ticks every 1000 ms; each tick updates the top text on the UI thread through
            // OnEventTimerElapsed.
            eventTimer.Interval = 1000;
            eventTimer.Elapsed += OnEventTimerElapsed;

            isVip = SettingsManager.localSettings.GetBool("isVIP", false);
            // The setting is read as a double and rounded to two places, e.g. 0.499 becomes 0.50.
            minBet = Math.Round(((decimal)SettingsManager.localSettings.GetDouble("MinBet", (double)0)), 2);

            recyclerView = view.FindViewById<RecyclerView>(Resource.Id.EventValuesRecyclerView);
            layoutManager = new LinearLayoutManager(Context);
            betCoefficientGroups = new List<IParentObject>();
            recyclerView.SetLayoutManager(layoutManager);
            // The adapter is built around the same list instance kept in betCoefficientGroups, so
            // groups added to that list are the ones the RecyclerView shows.
            coefficientsListAdapter = new CoefficientsExpandableAdapter(Context, betCoefficientGroups);
            recyclerView.SetAdapter(coefficientsListAdapter);
            coefficientsListAdapter.CoefficientClicked += OnCoefficientClicked;

            isLoading = true;

            // The three score animators exist only on API level 11 and above; each pulses the
            // background alpha of its score view between 1.0 and 0.25.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Honeycomb)
            {
                betsEventScoreAnimator = ObjectAnimator.OfFloat(view.FindViewById<TextView>(Resource.Id.EventValuesScoreTextView), "backgroundDrawableAlpha", 1.0f, 0.25f);
                AdjustScoreAnimator(betsEventScoreAnimator);

                betsEventIntermediateScoreAnimator = ObjectAnimator.OfFloat(view.FindViewById<TextView>(Resource.Id.EventValuesIntermediateScoreTextView), "backgroundDrawableAlpha", 1.0f, 0.25f);
                AdjustScoreAnimator(betsEventIntermediateScoreAnimator);

                eventAdditionalScoreAnimator = ObjectAnimator.OfFloat(view.FindViewById<TextView>(Resource.Id.EventValuesAdditionalScoreTextView), "backgroundDrawableAlpha", 1.0f, 0.25f);
                AdjustScoreAnimator(eventAdditionalScoreAnimator);
            }

            favoriteFloatingButton = view.FindViewById<FloatingActionButton>(Resource.Id.EventValuesFavouriteFloatingButton);
            favoriteFloatingButton.Visibility = ViewStates.Gone;

            betAllCoefficientsDivider = view.FindViewById<View>(Resource.Id.EventValuesBetAllCoefficientsButtonDivider);
            // The divider copies the favourite button's visibility, so both start hidden along
            // with the bet-all button.
            betAllCoefficientsDivider.Visibility = favoriteFloatingButton.Visibility;
            betAllCoefficientsButton = view.FindViewById<FloatingActionButton>(Resource.Id.EventValuesBetAllCoefficientsButton);
            betAllCoefficientsButton.Visibility = ViewStates.Gone;

            return view;
        }

        /// <summary>
        /// Async void bridge so the adapter's event can await the Task-returning handler.
        /// </summary>
        protected async void OnCoefficientClicked(object sender, BetCoefficient clickedAt)
        {
            await onCoefficientClicked(clickedAt);
        }

        protected void OnEventTimerElapsed(object sender, ElapsedEventArgs a)
        {
            if (Activity != null)
            {
                Activity.RunOnUiThread(updateTextTopTV);
            }
        }

        protected void OnStatsClick(object sender, EventArgs e)
        {
            if (SportEvent != null && !String.IsNullOrEmpty(SportEvent.StatLink))
            {
                Intent i = new Intent(Activity, typeof(StatisticsScreen));
                i.PutExtra("url", SportEvent.StatLink);
                StartActivity(i);
                Activity.OverridePendingTransition(Resource.Animation.slide_enter_to_left, Resource.Animation.slide_exit_to_left);
            }
        }

        protected void AdjustScoreAnimator(ValueAnimator animator)
        {
            // With reverse mode and 5 repeats the animation plays 6 passes of 500 ms, fading and
            // brightening alternately, for about 3000 ms in all.
            animator.SetDuration(500);
            animator.RepeatMode = ValueAnimatorRepeatMode.Reverse;
            animator.RepeatCount = 5;
        }

        private async Task onCoefficientClicked(BetCoefficient clickedAt)
        {
            // Only non-null coefficients whose status is CS_ON react to a tap; others are ignored
            // silently.
            if (clickedAt != null
                && clickedAt.CoefStatus == CoefficientStatus.CS_ON)
            {

                InstantBetCancel = new CancellationTokenSource();
                // For example, with minBet 0.50 a coefficient value of 0.40 shows the
                // below-minimum toast, while with minBet 0 any value passes.
                if (minBet == (decimal)0 || clickedAt.Value >= (decimal)minBet)
                {
                    // Non-VIP users tapping a value above 150, e.g. 200, need confirmation; 150
                    // itself goes straight to the bet. The dialog appears only when the host is a
                    // BetRootActivity with no QuickBetFragment, otherwise the tap does nothing.
                    if (!isVip && clickedAt.Value > (decimal)150)
                    {
                        if (
                        Activity is BetRootActivity
                           && (Activity as BetRootActivity).QuickBetFragment == null)
                        {

                            quickBetConfirmation = new Android.Support.V7.App.AlertDialog.Builder(Activity)
                                                                                       .SetTitle(Resource.String.QuickBetConfirmationTitle)
                                                                                       .SetMessage(Resource.String.QuickBetConfirmationText)
                                                                                       .SetNeutralButton(Resource.String.QuickBetConfirmationButtonYes, delegate
                                                                                       {
                                                                                           // The Yes button schedules the same quick bet as the
                                                                                           // direct path, reading the token source current when
                                                                                           // the button is pressed.
                                                                                           Activity.RunOnUiThread(() => Task.Run(() => makeBetQuickOnCoefficient(this.InstantBetCancel.Token, clickedAt), this.InstantBetCancel.Token));
                                                                                       })
                                                                                       .SetNegativeButton(Resource.String.QuickBetConfirmationButtonNo, delegate
                                                                                       {
                                                                                           // Declining shows the above-maximum toast and closes
                                                                                           // the dialog; the dialog cannot be cancelled by back
                                                                                           // or outside taps.
                                                                                           Toast.MakeText(Activity, Resource.String.BetGreaterThanMaxBetString, ToastLength.Short).Show();
                                                                                           quickBetConfirmation.Dismiss();

                                                                                       }).SetOnDismissListener(new DialogOnDismissListener { _owner = this }).SetCancelable(false).Create() as Android.Support.V7.App.AlertDialog;
                            quickBetConfirmation.Show();
                        }
                    }
                    else
                    {
                        // RunOnUiThread only schedules Task.Run here, so makeBetQuickOnCoefficient
                        // itself runs on a thread-pool thread.
                        Activity.RunOnUiThread(() => Task.Run(() => makeBetQuickOnCoefficient(this.InstantBetCancel.Token, clickedAt), this.InstantBetCancel.Token));
                    }
                }
                else
                {
                    Toast.MakeText(Activity, Resource.String.BetLessThanMinBetString, ToastLength.Short).Show();
                }

            }
        }
        private async Task loadLinesInternal()
        {

            // An event id of 0 means there is nothing to load; the score animations are stopped
            // and the method returns.
            if (this.eventId == 0)
            {
                betsEventScoreAnimator.Cancel();
                betsEventIntermediateScoreAnimator.Cancel();
                eventAdditionalScoreAnimator.Cancel();
                return;
            }

            Line _line = null;
            // InPlay reads the in-play line and TopLive the bet line; for any other interiorType
            // no lookup happens and _line stays null.
            switch (interiorType)
            {
                case InteriorType.InPlay:
                    LineManager<Line>.GetInstance().TryGetInPlayLine(this.eventId, out _line);
                    break;
                case InteriorType.TopLive:
                    LineManager<Line>.GetInstance().TryGetBetLine(this.eventId, out _line);
                    break;
            }

            if (_line == null)
            {
                // Without a line for this event the whole host activity is closed.
                Activity.Finish();
                return;
            }

            if (_line is SportEventLine && interiorType == InteriorType.InPlay)
            {

                var _eventLine = _line as SportEventLine;
                // Region and sport type come from the line's grandparent and are used with the
                // line's LinkId to ask SportsManager for the event.
                var regionId = _eventLine.Parent.Parent.RegionId;
                var sportTypeId = _eventLine.Parent.Parent.SportTypeId;

                SportEvent retrievedEvent = null;

                if (_eventLine != null)
                {
                    var retrieveLive = Core.BL.SportsManager.GetInstance().RetrieveInPlayEvent(sportTypeId, regionId, _eventLine.LinkId);
                    // The retrieval races a 3000 ms delay; its result is used only if WhenAny
                    // reports the retrieval task as the winner.
                    Task timeout = Task.Delay(3000);

                    await Task.WhenAny(retrieveLive, timeout).ContinueWith((previous) =>
                    {
                        if (previous.IsCompleted == true && retrieveLive == previous.Result)
                        {
                            retrievedEvent = retrieveLive.Result;
                        }
                    });

                    // A retrieved event with id 0 is treated as empty and the current SportEvent
                    // is kept.
                    if (retrievedEvent != null && retrievedEvent.Id != 0)
                    {
                        SportEvent = retrievedEvent;
                    }
                }

                // A second request refreshes the event under the same 3000 ms race; its values are
                // copied into the current SportEvent and a BetRootActivity host is asked to fetch
                // that event's live line for auto-refresh.
                var refreshEvents = SportsManager.GetInstance().RefreshEvents(sportTypeId, regionId, _eventLine.LinkId);
                Task refreshTimeout = Task.Delay(3000);

                await Task.WhenAny(refreshEvents, refreshTimeout).ContinueWith((previous) =>
                {
                    if (previous.IsCompleted)
                    {
                        refreshEvents.Result.CopyValuesTo(SportEvent);
                        if (Activity != null && Activity is BetRootActivity)
                            (Activity as BetRootActivity).GetLiveLineFortAutoRefresh(SportEvent.Id);
                    }
                });
            }
            else if (_line is SportEventLine && interiorType != InteriorType.InPlay)
            {
                SportEvent retrievedEvent = null;
                SportEventLine _eventLine = _line as SportEventLine;
                var regionId = _eventLine.Parent.Parent.RegionId;
                var sportTypeId = _eventLine.Parent.Parent.SportTypeId;
                // EventBets and LiveBets map to line type 1, SliderBets to 2, and any other
                // interiorType leaves 0.
                int lineType = 0;

                switch (interiorType)
                {
                    case InteriorType.EventBets:
                    case InteriorType.LiveBets:
                        lineType = 1;
                        break;
                    case InteriorType.SliderBets:
                        lineType = 2;
                        break;
                }

                // Same retrieve-with-3000 ms-race pattern as the in-play branch, but against the
                // pre-match line and without the refresh step.
                var retrieveLive = Core.BL.SportsManager.GetInstance().RetrieveLineEvent(sportTypeId, regionId, _eventLine.LinkId, lineType);
                Task timeout = Task.Delay(3000);

                await Task.WhenAny(retrieveLive, timeout).ContinueWith((previous) =>
                {
                    if (previous.IsCompleted == true && retrieveLive == previous.Result)
                    {
                        retrievedEvent = retrieveLive.Result;
                    }
                });

                if (retrievedEvent != null && retrievedEvent.Id != 0)
                {
                    SportEvent = retrievedEvent;
                }

            }
        }

        private void makeBetQuickOnCoefficient(CancellationToken inCoefficientCancellationToken, BetCoefficient betCoefficient)
        {
            var preferences = Android.Preferences.PreferenceManager.GetDefaultSharedPreferences(Activity);
            Intent checkoutServiceIntent = new Intent(Activity, typeof(GUIAndroidService.CheckoutService));
            // Quick bets are always sent as non-VIP and clear the cart afterwards; with the
            // PrefCoeffAutoAccept preference on, only increasing coefficient changes are accepted,
            // otherwise any change is.
            var checkoutParameters = new HybridCartManager.CheckoutParameters
            {
                CheckoutType = HybridCart.BetType.QUICK,
                VIP = false,
                ClearCartAfterCheckout = true,
                CoeffChangePolicy = preferences.GetBoolean("PrefCoeffAutoAccept", false) ? HybridCart.CoeffChangePolicyEnum.IncreasingOnly : HybridCart.CoeffChangePolicyEnum.Always,
            };
            checkoutServiceIntent.SetAction(GUIAndroidService.CheckoutService.ACTION_CHECKOUT_QUICK_BET);
            checkoutServiceIntent.PutExtra(GUIAndroidService.CheckoutService.EXTRA_CHECKOUT_PARAMS, Serializer.BinarySerializeObject(checkoutParameters));
            // The coefficient and bgm travel in a serialized QuickBetRequest alongside the
            // serialized checkout parameters.
            checkoutServiceIntent.PutExtra(GUIAndroidService.CheckoutService.EXTRA_QUICK_PARAMS, Serializer.BinarySerializeObject(new GUIAndroidService.CheckoutService.QuickBetRequest(betCoefficient, bgm)));

            // The dialog is opened before the service starts and stays until one of the checkout
            // handlers dismisses it.
            progressdialog = ProgressDialog.Show(Activity, GetString(Resource.String.BetActivityProgressDialogTitle), GetString(Resource.String.BetActivityProgressDialogMessage), true);

            Activity.StartService(checkoutServiceIntent);
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            // Writes the event under the key OnCreateView checks first, so a recreated fragment
            // resumes with the latest copy rather than the original argument.
            if (SportEvent != null)
            {
                byte[] data = Serializer.BinarySerializeObject(SportEvent);
                outState.PutByteArray("live_bets_sportEvent_ARG", data);
            }
        }
    }
}
