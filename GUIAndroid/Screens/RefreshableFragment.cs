/*
 * Base fragment for refreshable screens. It wires a SwipeRefreshLayout found in the view to the
 * overridable HandleRefresh. It tracks running async work as CancellationTokenSources in ctsList,
 * and it switches a refresh menu item between enabled, locked and spinning states.
 * AdjustRefreshMenuItem inflates the item's action view and spins it while ctsList is non-empty; a
 * tap then cancels that work through ClearAsyncOperations, and otherwise acts as a normal menu
 * selection. Helpers show or hide a progress view, a hint text and a hint action button; each
 * looks up its widget by id and does nothing when the view or widget is absent. Analytics calls
 * swallow any exception.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Views.Animations;

using Android.Support.V4.App;
using Android.Support.V4.Widget;


namespace GUIAndroid.Screens
{
    public class RefreshableFragment : Android.Support.V4.App.Fragment
    {
        //! a "Refresh" menu item of fragment activity
        protected IMenuItem refreshMenuItem;
        /// <summary>
        /// Cancellation sources of running async operations; a non-empty list is what marks the
        /// fragment as busy for the spinner and for the refresh item's click.
        /// </summary>
        protected List<CancellationTokenSource> ctsList;

        /// <summary>
        /// Animator of the refresh ImageButton, cached so a new alpha fade can cancel the previous
        /// one.
        /// </summary>
        protected ViewPropertyAnimator refreshEnableAnimator;

        protected SwipeRefreshLayout refresher;

        public RefreshableFragment() : base()
        {
            ctsList = new List<CancellationTokenSource>();
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            // Dropped whenever the menu is rebuilt, so the next lock or adjust call takes the
            // animator from the current button.
            refreshEnableAnimator = null;
            base.OnCreateOptionsMenu(menu, inflater);
        }

        public void LogAnalyticsException(Exception ex)
        {
            // Any failure inside reporting is swallowed, so logging an exception never throws to
            // the caller.
            try {
                GAService.GetGASInstance().Track_App_Exception(ex);
            }
            catch (Exception) {
            }
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // Find our swipe to refresh widget
            refresher = view.FindViewById<SwipeRefreshLayout>(Resource.Id.srlFragmentRefresher);
            // Layouts without the srlFragmentRefresher widget simply get no swipe-to-refresh.
            if (refresher != null) {
                refresher.SetColorSchemeResources(Resource.Color.refresher_scheme1,
                                                  Resource.Color.refresher_scheme2,
                                                  Resource.Color.refresher_scheme3,
                                                  Resource.Color.refresher_scheme4);

                // A pull-down gesture calls HandleRefresh, which subclasses override to reload.
                refresher.Refresh += HandleRefresh;
            }
        }

        /// <summary>
        /// Функция обновления информации на странице
        /// </summary>
        protected virtual async void HandleRefresh(object sender, EventArgs e)
        {
        }

        //! метнод блокирует/разблокирует Refresher и Refresh MenuItem
        protected void LockRefreshItem(bool doLock)
        {
#pragma warning disable
            // Ставим на блокировку refresh меню итем
            if (refreshMenuItem != null) {
                // Disabling the menu item alone does not change its custom action view, so the
                // inner ImageButton is faded and disabled as well.
                refreshMenuItem.SetEnabled(!doLock);
                {
                    // Locking fades and disables the button; unlocking restores its alpha and
                    // Enabled.
                    ImageButton ib = (ImageButton)refreshMenuItem.ActionView.FindViewById(Resource.Id.ibRefresh);
                    //animation
                    var newalpha = !doLock ? 1.0f : 0.25f;
                    // The alpha animation needs API 11 or later; older versions only get the
                    // Enabled change. Locking fades the button to 0.25 over 500 ms, and unlocking
                    // brings it back to 1.0.
                    if ((int)Android.OS.Build.VERSION.SdkInt >= 11) {
                        if (refreshEnableAnimator == null)
                            refreshEnableAnimator = ib.Animate();
                        refreshEnableAnimator.Cancel(); // отменить предыдущую анимацию
                     
                        refreshEnableAnimator.Alpha(newalpha);
                        refreshEnableAnimator.SetDuration(500);
                    }
                    ib.Enabled = !doLock;
                }
            }
            // Ставим на блокировку сам Refresher (свайпом вниз Activity можно обновить тоже)
            if (refresher != null) {
                // Unlocked makes the refresher non-clickable and red/orange; locked makes it
                // clickable and blue. Both replace the color scheme set in OnViewCreated.
                if (!doLock) {
                    refresher.Clickable = false;
                    refresher.SetColorSchemeResources(Android.Resource.Color.HoloRedLight,
                                            Android.Resource.Color.HoloOrangeLight);
                } else {
                    refresher.Clickable = true;
                    refresher.SetColorSchemeResources(Android.Resource.Color.HoloBlueDark,
                                            Android.Resource.Color.HoloBlueLight);
                }
            }
#pragma warning enable
        }


        //! метод для анимации Refresh Menu Item во время перезагрузки данных
        public void AdjustRefreshMenuItem()
        {
#pragma warning disable
            Animation rotation;

            if (refreshMenuItem != null) {
                // The action view is inflated from RefreshLayout and given its click handler only
                // once; later calls reuse it.
                if (refreshMenuItem.ActionView == null) {
                    refreshMenuItem.SetActionView(Resource.Layout.RefreshLayout);
                    refreshMenuItem.ActionView.Click += delegate
                    {
                        // A tap while operations are pending cancels them all; otherwise, if the
                        // item is enabled, it is passed on as an ordinary options-item selection.
                        if (ctsList.Count > 0) {
                            ClearAsyncOperations();
                        } else if (refreshMenuItem.IsEnabled) {
                            OnOptionsItemSelected(refreshMenuItem);
                        }
                    };
                }

                if (Build.VERSION.SdkInt >= BuildVersionCodes.Honeycomb)
                {
                    if (refreshEnableAnimator == null)
                        refreshEnableAnimator = ((ImageButton)refreshMenuItem.ActionView.FindViewById(Resource.Id.ibRefresh)).Animate();
                }

                // The spinner is shown only while at least one operation is tracked, and only on
                // Honeycomb or later.
                if (ctsList.Count > 0) {
                    if (Build.VERSION.SdkInt >= BuildVersionCodes.Honeycomb) {
                        rotation = AnimationUtils.LoadAnimation(Activity, Resource.Animation.clockwise);
                        // The end handler is attached only when an animation is first assigned. It
                        // restarts the animation while ctsList is non-empty, so spinning stops on
                        // its own at the end of the turn after the list empties.
                        if (refreshMenuItem.ActionView.Animation == null) {
                            refreshMenuItem.ActionView.Animation = rotation;
                            refreshMenuItem.ActionView.Animation.AnimationEnd +=
                                (s, arg) =>
                                {
                                    if (ctsList.Count > 0)
                                        refreshMenuItem.ActionView.StartAnimation(arg.Animation);
                                };
                        }

                        refreshMenuItem.ActionView.StartAnimation(rotation);
                    }
                }
            }
#pragma warning enable
        }

        //! метод отказа от всех операций - отменяет выполнение операций
        protected bool ClearAsyncOperations()
        {
            // Returns false and does nothing when no operation is tracked; otherwise it cancels
            // every source and empties the list.
            bool bWasCleared = ctsList.Count > 0;

            if (bWasCleared) {
                foreach (var cts in ctsList) {
                    cts.Cancel();
                }
                ctsList.Clear();
            }
            return bWasCleared;
        }

        /// <summary>
        /// Функции индикации Progress Bar при загрузке данных
        /// </summary>
        public void ShowLoading()
        {
#pragma warning disable
            View pb;
            if (View != null) {
                // vwProgress is looked up on each call, so a layout without it is left untouched.
                pb = View.FindViewById<View>(Resource.Id.vwProgress);
                if (pb != null) {
                    pb.Visibility = ViewStates.Visible;
                }
            }
#pragma warning enable
        }

        /// <summary>
        /// p rogress bar for a view display
        /// </summary>
        public void HideLoading()
        {
#pragma warning disable
            View pb;
            if (View != null) {
                pb = View.FindViewById<View>(Resource.Id.vwProgress);
                if (pb != null) {
                    // Gone rather than Invisible, so the hidden progress view takes no layout
                    // space.
                    pb.Visibility = ViewStates.Gone;
                }
            }
#pragma warning enable
        }

        /// <summary>
        /// Функции индикации подсказок
        /// </summary>
        public void ShowHint(int messageId)
        {
            // Resolves the string resource and reuses the string overload.
            ShowHint(GetString(messageId));
        }
        public void ShowHint(string message)
        {
#pragma warning disable
            TextView tvHint;
            if (View != null) {
                if ((tvHint = View.FindViewById<TextView>(Resource.Id.tvListHint)) != null) {
                    tvHint.Text = message;
                    tvHint.Visibility = ViewStates.Visible;
                }
            }
#pragma warning enable
        }

        /// <summary>
        /// hint display for a fragment's view
        /// </summary>
        public void HideHint()
        {
#pragma warning disable
            TextView tvHint;

            if (View != null) {
                if ((tvHint = View.FindViewById<TextView>(Resource.Id.tvListHint)) != null) {
                    // The text is cleared as well as hidden, so the hint keeps no stale message.
                    tvHint.Text = "";
                    tvHint.Visibility = ViewStates.Gone;
                }
            }
#pragma warning enable
        }

        /// <summary>
        /// Функции работы с "кнопкой действия" (снизу) Hint Layout
        /// </summary>
        public void AddHintButtonAction(int messageId, EventHandler click_handler)
        {
#pragma warning disable
            Button btn;

            if (View != null) {
                if ((btn = View.FindViewById<Button>(Resource.Id.btnListHintAction)) != null) {
                    // Each call adds the handler again, so RemoveHintButtonAction must get the
                    // same delegate instance to detach it.
                    btn.Click += click_handler;
                    btn.Text = GetString(messageId);
                    btn.Visibility = ViewStates.Visible;
                }
            }
#pragma warning enable
        }

        public void RemoveHintButtonAction(EventHandler click_handler)
        {
#pragma warning disable
            Button btn;

            if (View != null) {
                if ((btn = View.FindViewById<Button>(Resource.Id.btnListHintAction)) != null) {
                    btn.Text = "";
                    btn.Click -= click_handler;
                    btn.Visibility = ViewStates.Gone;
                }
            }
#pragma warning enable
        }

        protected void SetAnalyticsScreen(String sScreenName)
        {
            // If the host activity is null or not a SlidingMenuActivity, the call throws and the
            // exception is ignored, so screen tracking never breaks the fragment.
            try {
                ((SlidingMenuActivity)Activity).SetAnalyticsScreen(sScreenName);
            }
            catch (Exception) {
            }
        }
    } // eo class RefreshableFragment
}
