/*
 * Shows the sport types as a checkable list and hands the chosen sport ids to the host activity,
 * either one id from a row tap or all checked ids from the show-selected button. When the fragment
 * resumes, it shows sport types already held in memory. If there are none, it shows cached ones
 * and then fetches fresh ones through BetsManager. Every load goes through DoFilter, which narrows
 * the list by the begin-date code before handing it to the adapter. Fresh data is written back to
 * the cache on stop. The options menu carries refresh, select all, clear, the peak-hour filter and
 * a cart badge that follows HybridCartManager.CartChanged.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using Core.BL;
using Core.BL.Managers;
using Core.DL;
using GUIAndroid.Adapters;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Resources = Android.Content.Res.Resources;

namespace GUIAndroid.Screens
{
    public class SportTypesFragment : RefreshableFragment
    {
        /// <summary>
        /// Ten minutes (600 seconds); LoadSportTypesCache passes the moment this long before now to
        /// CachingManager.GetData.
        /// </summary>
        const long CACHE_DURATION_SECONDS = 300 * 2;

        /// <summary>
        /// Ids checked in the adapter; kept in step by ItemsSelectionChanged and the select/clear
        /// menu items, saved in the instance bundle and reapplied to the adapter after every
        /// SetData.
        /// </summary>
        long[] selectedSportTypesIds;
        /// <summary>
        /// Full set keyed by sport id, from the cache or the last fetch; replaced by an empty
        /// dictionary when the fetch fails.
        /// </summary>
        Dictionary<long, SportType> sportTypes;
        /// <summary>
        /// What the adapter shows; when no begin-date filter is active it is the same dictionary
        /// object as sportTypes.
        /// </summary>
        Dictionary<long, SportType> filteredSportTypes;
        /// <summary>
        /// Set to the current UTC time only by a successful fetch and cleared after a load or save,
        /// so SaveSportTypesCache writes only data fetched since the last load or save.
        /// </summary>
        DateTime? cacheExpiration;

        /// <summary>
        /// Begin-date filter code: 0 means no filter and 1 to 7 pick a window (see DoFilter);
        /// OnResume reloads it from local settings and OnStop writes it back.
        /// </summary>
        int selectedBeginDate;

        Button bShowSelected;

        IMenuItem peakFilterMenuItem;
        IMenuItem toggleAllMenuItem;
        IMenuItem clearSelectionMenuItem;
        IMenuItem cartMenuItem;
        ListView lvSelectableItems;

        SportTypesAdapter adapter;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            HasOptionsMenu = true;
            // With no saved state the selection starts empty rather than null, because
            // AdjustShowSelectedButton and the adapter call Count() and SetCheckedItemIds on it.
            if (savedInstanceState != null)
            {
                selectedSportTypesIds = savedInstanceState.GetLongArray("SelectedSportTypesIds");
                selectedBeginDate = savedInstanceState.GetInt("SelectedBeginDate");
            }
            else
            {
                selectedSportTypesIds = new long[] { };
            }

            filteredSportTypes = new Dictionary<long, SportType>();
            sportTypes = new Dictionary<long, SportType>();
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            outState.PutLongArray("SelectedSportTypesIds", selectedSportTypesIds);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.FragmentSportTypes, container, false);

            bShowSelected = (Button)view.FindViewById(Resource.Id.bShowSelected);
            // The cast is not null-checked; OnAttach guarantees the activity implements
            // ISportSelectionListener.
            bShowSelected.Click += delegate
            {
                ISportSelectionListener sportSelectionListener = Activity as ISportSelectionListener;
                sportSelectionListener.SportTypeSelected(selectedSportTypesIds);
            };

            lvSelectableItems = (ListView)view.FindViewById(Resource.Id.lvSelectableItems);
            lvSelectableItems.ItemsCanFocus = false;
            // A row tap ignores the checkboxes and sends only the tapped row id, which is the
            // sport id the adapter reports.
            lvSelectableItems.ItemClick += delegate (object sender, AdapterView.ItemClickEventArgs e)
            {
                ISportSelectionListener sportSelectionListener = Activity as ISportSelectionListener;
                long[] sportIds = new long[1];
                sportIds[0] = (long)e.Id;
                sportSelectionListener.SportTypeSelected(sportIds);
            };

            adapter = new SportTypesAdapter(Activity, filteredSportTypes);
            adapter.SetCheckedItemIds(selectedSportTypesIds);
            adapter.ItemsSelectionChanged += ItemsSelectionChanged;

            lvSelectableItems.Adapter = adapter;
            lvSelectableItems.SetRecyclerListener(new SportTypesAdapter.RecyclerListener());

            // The button starts hidden so that, with a restored selection,
            // AdjustShowSelectedButton fades it in from the collapsed state.
            bShowSelected.Visibility = ViewStates.Gone;
            AdjustShowSelectedButton();

            return view;
        }

        protected override async void HandleRefresh(object sender, EventArgs e)
        {
            // A fetch starts only while refresher.Clickable is false; either way the spinner is
            // stopped afterwards.
            if (!refresher.Clickable)
                await refreshSportTypes();

            refresher.Refreshing = false;
        }

        public override async void OnResume()
        {
            base.OnResume();

            SetAnalyticsScreen("Sports");

            // The stored code overrides any value restored in OnCreate.
            selectedBeginDate = (int)SettingsManager.localSettings.GetLong("DATE_FILTER_CODE", 0);

            HybridCartManager.CartChanged += HybridCartManager_CartChanged;
            // Subscribing and then calling the handler once fills the cart badge immediately
            // rather than waiting for the next change.
            HybridCartManager_CartChanged();

            // Data already in memory is only refiltered, since the date window moves with the
            // clock; no fetch is made.
            if (sportTypes.Count >= 1)
            {
                DoFilter();
                HideLoading();
                return;
            }

            // Cached data is shown first, then a fetch replaces it.
            await LoadSportTypesCache();
            if (sportTypes.Count > 0)
            {
                DoFilter();
                AdjustShowSelectedButton();
            }

            await refreshSportTypes();
        }

        public override void OnPause()
        {
            base.OnPause();
            HybridCartManager.CartChanged -= HybridCartManager_CartChanged;
        }

        public override async void OnStop()
        {
            base.OnStop();

            // Commit persists the filter code so the next OnResume reads it back.
            SettingsManager.localSettings.PutValue("DATE_FILTER_CODE", selectedBeginDate).Commit();

            await SaveSportTypesCache();
        }

        private async Task LoadSportTypesCache()
        {
            try
            {
                // A null result or a thrown exception both leave an empty dictionary, so the later
                // Count checks never see null.
                Dictionary<long, SportType> cachedSportType = await CachingManager.GetData<Dictionary<long, SportType>>("cachedSportType", DateTime.UtcNow.AddSeconds(-CACHE_DURATION_SECONDS));
                if (cachedSportType != null)
                    sportTypes = cachedSportType;
                else
                    sportTypes = new Dictionary<long, SportType>();
            }
            catch (Exception exc)
            {
                sportTypes = new Dictionary<long, SportType>();

                LogAnalyticsException(exc);
            }

            // Cleared so that data just read from the cache is not written back on the next stop.
            cacheExpiration = null;
        }

        private async Task SaveSportTypesCache()
        {
            try
            {
                if (cacheExpiration != null)
                    await CachingManager.PutData(sportTypes, "cachedSportType", cacheExpiration.Value);

                // Reset after a write so later stops do not rewrite the same data.
                cacheExpiration = null;
            }
            catch (Exception exc)
            {
                LogAnalyticsException(exc);
            }
        }

        private void HybridCartManager_CartChanged()
        {
            // The event may arrive when the fragment is detached or on another thread, so the
            // update runs only while added and is moved to the UI thread.
            if (IsAdded)
                Activity.RunOnUiThread(LoadContent);
        }

        public async Task refreshSportTypes()
        {
            try
            {
                // When ClearAsyncOperations returns true nothing is fetched.
                if (ClearAsyncOperations())
                    return;

                var cts = new CancellationTokenSource();
                // The token source is listed in ctsList before AdjustRefreshMenuItem runs, so the
                // refresh item reflects the pending fetch.
                ctsList.Add(cts);
                AdjustRefreshMenuItem();

                try
                {
                    ShowLoading();

                    var data = await BetsManager.GetOfflineSportsTaskAsync(cts.Token, LanguageMapper.CurrentLanguage);
                    HideLoading();

                    // The fragment may have been detached during the await; then nothing touches
                    // the views.
                    if (Activity == null)
                        return;

                    // A cancelled source stays in ctsList and its result is dropped.
                    if (!cts.Token.IsCancellationRequested)
                        ctsList.Remove(cts);
                    AdjustRefreshMenuItem();

                    if (!cts.Token.IsCancellationRequested)
                        OnSportTypesReceived(data.Reply, data.Error);

                    refresher.Refreshing = false;

                    // The refresh item stays locked for three seconds after each fetch; the
                    // finally block unlocks it only if the fragment is still attached.
                    LockRefreshItem(true);
                    await Task.Delay(3000);
                }
                finally
                {
                    if (Activity != null)
                        LockRefreshItem(false);
                }
            }
            catch (Exception exc)
            {
                LogAnalyticsException(exc);
            }
        }

        public void OnSportTypesReceived(Dictionary<long, SportType> res, CallError error)
        {
            if (Activity == null)
                return;

            // On error the retry action calls this same method again, and the list is emptied so
            // the filter and adapter still get a non-null dictionary.
            if (error != null)
            {
                (Activity as SlidingMenuActivity).ShowErrorDetails(Resource.String.sport_types_load_error, error, async () => { await refreshSportTypes(); });

                sportTypes = new Dictionary<long, SportType>(); // prevent crash in case of errors
            }
            else
            {
                // Marks the data as fresh so SaveSportTypesCache will persist it on stop.
                cacheExpiration = DateTime.UtcNow;
                sportTypes = res;

                if (res.Count < 1)
                    ShowHint(Resource.String.nodata);
                else
                    HideHint();
            }

            // DoFilter runs last and sets the hint again from the filtered result, replacing the
            // hint chosen above.
            AdjustShowSelectedButton();
            DoFilter();
        }

        private void DoFilter()
        {
            DateTime selectedDate = DateTime.Now;
            // Each code maps to a window from now and a period key for the adapter, e.g. code 3
            // gives now plus 4 hours and "ID_PERIOD_FOUR_HOURS". Code 0 or a negative code clears
            // the key. A code above 7 also clears the key but leaves selectedDate at now.
            switch (selectedBeginDate)
            {
                case 1:
                    selectedDate = selectedDate.AddHours(1);
                    adapter.PeriodFilterKey = "ID_PERIOD_ONE_HOUR";
                    break;
                case 2:
                    selectedDate = selectedDate.AddHours(2);
                    adapter.PeriodFilterKey = "ID_PERIOD_TWO_HOURS";
                    break;
                case 3:
                    selectedDate = selectedDate.AddHours(4);
                    adapter.PeriodFilterKey = "ID_PERIOD_FOUR_HOURS";
                    break;
                case 4:
                    selectedDate = selectedDate.AddHours(6);
                    adapter.PeriodFilterKey = "ID_PERIOD_SIX_HOURS";
                    break;
                case 5:
                    selectedDate = selectedDate.AddHours(12);
                    adapter.PeriodFilterKey = "ID_PERIOD_TWELVE_HOURS";
                    break;
                case 6:
                    selectedDate = selectedDate.AddDays(1);
                    adapter.PeriodFilterKey = "ID_PERIOD_ONE_DAY";
                    break;
                case 7:
                    selectedDate = selectedDate.AddDays(2);
                    adapter.PeriodFilterKey = "ID_PERIOD_TWO_DAYS";
                    break;
                default:
                    adapter.PeriodFilterKey = null;
                    break;
            }

            // The flame icon is updated here as well as in OnCreateOptionsMenu because either may
            // run first.
            AdjustPeakFilter();

            filteredSportTypes = new Dictionary<long, SportType>();
            if (selectedBeginDate > 0)
            {
                // Keeps sport types whose ClosestEvent is set and earlier than the window end;
                // types with no event are dropped. The comparison uses local time from
                // DateTime.Now.
                filteredSportTypes = sportTypes.Values.Where
                                      (a => a.ClosestEvent != null && a.ClosestEvent < selectedDate).ToDictionary(a => a.Id);
            }
            else
                filteredSportTypes = sportTypes;

            adapter.SetData(filteredSportTypes);
            // Checked ids are reapplied after SetData so the selection survives the new data set,
            // including ids now filtered out.
            adapter.SetCheckedItemIds(selectedSportTypesIds);
            adapter.NotifyDataSetChanged();

            // An empty result with data present means the filter hid everything, so a different
            // hint is shown than for no data at all.
            if (filteredSportTypes.Count < 1)
            {
                if (sportTypes.Count <= 0)
                    ShowHint(Resource.String.nodata_offline);
                else
                    ShowHint(Resource.String.nodata_offline_withfilter);
            }
            else
                HideHint();

            AdjustShowSelectedButton();
        }

        private void AdjustPeakFilter()
        {
            var mi = peakFilterMenuItem;

            // The menu may not have been created yet, in which case OnCreateOptionsMenu sets the
            // icon later.
            if (mi == null)
                return;

            if (selectedBeginDate > 0)
            {
                mi.SetIcon(Resource.Drawable.ic_menu_flameselected);
            }
            else
            {
                mi.SetIcon(Resource.Drawable.ic_menu_flame);
            }
        }

        private void LoadContent()
        {
            if (cartMenuItem == null)
                return;

            try
            {
                // The badge lives in the custom action view set in OnCreateOptionsMenu; any
                // failure here is only logged.
                TextView count = ((RelativeLayout)cartMenuItem.ActionView).FindViewById<TextView>(Resource.Id.cartNotificationsCountTextView);

                count.Text = HybridCartManager.CurrentCart?.Items?.Count.ToString();

                // The cart icon is shown only to signed-in users who hold at least one item, as on
                // the other line screens; a null cart or item list hides it.
                cartMenuItem.SetVisible(AuthorizationManager.IsAuthorized && (HybridCartManager.CurrentCart?.Items?.Count > 0));

            }
            catch (Exception ex)
            {
                LogAnalyticsException(ex);
            }
        }

        private void ItemsSelectionChanged(object sender)
        {
            // The adapter owns the check state; this copy feeds the bundle and the button.
            selectedSportTypesIds = adapter.GetCheckedItemIds();

            AdjustShowSelectedButton();
        }

        private void AdjustShowSelectedButton()
        {
            BuildVersionCodes sdkVersion = (Build.VERSION.SdkInt);
            // The fade uses the view property animator only from Honeycomb on; visibility is
            // switched at once on every version.
            if (sdkVersion >= BuildVersionCodes.Honeycomb)
                bShowSelected.Animate().Alpha(selectedSportTypesIds.Count() > 0 ? 1 : 0).SetDuration(250).Start();
            bShowSelected.Visibility = selectedSportTypesIds.Count() > 0 ? ViewStates.Visible : ViewStates.Gone;
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            inflater.Inflate(Resource.Menu.checkbox_list_fragment_menu, menu);

            refreshMenuItem = menu.FindItem(Resource.Id.menu_refresh);
            peakFilterMenuItem = menu.FindItem(Resource.Id.menu_peak_hour_filter);
            toggleAllMenuItem = menu.FindItem(Resource.Id.menu_select_all);
            clearSelectionMenuItem = menu.FindItem(Resource.Id.menu_clear_all);

            cartMenuItem = menu.FindItem(Resource.Id.menu_cart);
            // The cart item uses a custom layout with an image and a count text view, and its
            // click opens CartEditCheckout with a slide-in transition.
            cartMenuItem.SetActionView(Resource.Layout.cart_action_item);
            var btnCart = (RelativeLayout)cartMenuItem.ActionView;
            ImageView cartBtn = btnCart.FindViewById<ImageView>(Resource.Id.cartBtn);
            cartBtn.SetImageResource(Resource.Drawable.shopping_cart);
            btnCart.Click += (sender, e) =>
            {
                Intent cartEditCheckout = new Intent(Activity, typeof(CartEditCheckout));
                StartActivity(cartEditCheckout);
                Activity.OverridePendingTransition(Resource.Animation.anim_slide_in_left, Resource.Animation.anim_slide_out_left);
            };
            // Fills the badge now that cartMenuItem exists; earlier calls returned early.
            HybridCartManager_CartChanged();

            AdjustRefreshMenuItem();
            AdjustPeakFilter();

            base.OnCreateOptionsMenu(menu, inflater);
        }


        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            int id = item.ItemId;

            switch (id)
            {
                case Resource.Id.menu_select_all:
                    // After a bulk change the ids are read back from the adapter so the saved
                    // selection and button match what is checked.
                    adapter.SelectAllItems();
                    adapter.NotifyDataSetChanged();

                    selectedSportTypesIds = adapter.GetCheckedItemIds();
                    AdjustShowSelectedButton();
                    break;

                case Resource.Id.menu_clear_all:
                    adapter.DeselectAllItems();
                    adapter.NotifyDataSetChanged();

                    selectedSportTypesIds = adapter.GetCheckedItemIds();
                    AdjustShowSelectedButton();
                    break;

                case Resource.Id.menu_peak_hour_filter:
                    ShowFilterMenu();
                    break;

                case Resource.Id.menu_refresh:

                    // The async refresh is posted to the UI thread; the menu handler returns true
                    // without waiting for it.
                    Activity.RunOnUiThread(new Action(
                           async () =>
                           {
                               await refreshSportTypes();
                           }
                      ));
                    break;

                default:
                    return base.OnOptionsItemSelected(item);
            }

            return true;

        }

        private void ShowFilterMenu()
        {
            (Activity as IFilterableByBeginDate).ShowFilterRequested(Resources.GetStringArray(Resource.Array.peak_hour_filters_bet), selectedBeginDate);
        }

        public override void OnAttach(Context context)
        {
            base.OnAttach(context);

            // Failing here at attach time lets the click handlers and ShowFilterMenu cast Activity
            // to these interfaces without checks.
            if (!(context is IFilterableByBeginDate))
                throw new NotImplementedException("Activity MUST implement IFilterableByBeginDate");
            if (!(context is ISportSelectionListener))
                throw new NotImplementedException("Activity MUST implement ISportSelectionListener");
        }
    }
}
