/*
 * Hosts the sport type list and routes selections either into a side pane or to a separate
 * championships activity. OnCreate decides the layout mode once. If the inflated layout shows a
 * details_view, each selection replaces the ChampionshipsFragment in that pane. Otherwise the list
 * fragment is shown, and each selection starts BetsChampionshipsScreen with the ids as an extra.
 * The begin-date filter is pushed as a non-root fragment and is closed through OnBackPressed,
 * whether it was changed or canceled.
 */
using System;
using System.Linq;

using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using Core.BL.Managers;
using Core.Utils;

using AlertDialog = Android.Support.V7.App.AlertDialog;
using R = GUIAndroid.Resource;

namespace GUIAndroid.Screens
{
    /// <summary>
    /// With these changes handled by the activity itself, Android keeps the current instance and
    /// its twoPaneMode instead of recreating it.
    /// </summary>
    [Activity(Label = "", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.KeyboardHidden | ConfigChanges.ScreenSize)] //to avoid the activity resetting
    public class BetsSportTypesScreen: CommonFragmentScreen, IFilterableByBeginDate, ISportSelectionListener, IChampionshipSelectionListener
    {
        /// <summary>
        /// True only when details_view exists and is visible. It stays false if OnCreate returns
        /// early because the back stack was restored.
        /// </summary>
        bool twoPaneMode;
        
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            
            this.SetContentView(R.Layout.sports);
            this.SetSlidingMenuView(R.Layout.sport_submenu_phone);
            this.CreateSlidingMenu(R.String.Sports);

            // When fragments are already on the back stack, layout detection and list setup are
            // skipped, so the existing screens are kept.
            if (this.SupportFragmentManager.BackStackEntryCount != 0)
                return;

            var detailsView = this.FindViewById<View>(R.Id.details_view);
            this.twoPaneMode = (detailsView != null && detailsView.Visibility == ViewStates.Visible);
            
            if (!this.twoPaneMode)
            {
                // Reuses a list fragment already registered under the tag, creating one only when
                // none is found.
                var sportTypesFragment = this.SupportFragmentManager.FindFragmentByTag("SPORTS_SCREEN_TAG") as SportTypesFragment;

                if (sportTypesFragment==null)
                    sportTypesFragment = new SportTypesFragment();

                this.SwitchScreens (sportTypesFragment, false, true, "SPORTS_SCREEN_TAG");
            }
        }

        void IFilterableByBeginDate.ShowFilterRequested(string[] filterItems, int selectedItem)
        {
            var filterByBeginDateFragment = FilterByBeginDateFragment.NewInstance(filterItems, selectedItem);
            this.SwitchScreens(filterByBeginDateFragment, animated: false, isRoot: false);
            this.TriggerAnalyticsEvent(GAService.GAEventCategory.DataFiltering, "OpenLineFilter");
        }

        void IFilterableByBeginDate.OnFilterChanged(int filterCode)
        {
            // The code is persisted under DATE_FILTER_CODE before OnBackPressed pops the filter
            // screen.
            SettingsManager.localSettings.PutValue ("DATE_FILTER_CODE", filterCode).Commit ();
            this.OnBackPressed();
        }

        void IFilterableByBeginDate.OnFilterCanceled()
        {
            this.OnBackPressed();
        }

        void ISportSelectionListener.SportTypeSelected(long[] sport_type_ids)
        {
            if(twoPaneMode)
            {
                // An empty selection leaves the details pane as it is. In single-pane mode even an
                // empty array starts the activity.
                if(sport_type_ids.Count()>0)
                {
                    var championshipsFragment = SupportFragmentManager.FindFragmentById(R.Id.details_view) as ChampionshipsFragment;
                    
                    // Arrays compare by reference, so a different array holding the same ids still
                    // counts as a change and loads a fresh fragment.
                    if(championshipsFragment==null || championshipsFragment.SportTypeIds != sport_type_ids)
                    {
                        //load new fragment
                        championshipsFragment = ChampionshipsFragment.NewInstance(sport_type_ids);
                        this.SupportFragmentManager.BeginTransaction().Replace(R.Id.details_view, championshipsFragment, BetsChampionshipsScreen.TAG_CHAMPIONSHIPS).Commit();
                    }
                }
            }
            else
            {
                var intent = new Android.Content.Intent(this, typeof(BetsChampionshipsScreen));
                intent.PutExtra(BetsChampionshipsScreen.EXTRA_SPORT_IDS, sport_type_ids);
                this.StartActivity(intent);
                this.OverridePendingTransition(R.Animator.fade_in, R.Animator.fade_out);
            }
        }

        void IChampionshipSelectionListener.ChampionshipSelected(long[] championships_ids)
        {
            // This only acts when a championships fragment is registered under the tag, as in
            // two-pane mode after a sport selection. The output of its GetSportIds becomes the
            // extra passed to the activity.
            var championshipsFragment = SupportFragmentManager.FindFragmentByTag(BetsChampionshipsScreen.TAG_CHAMPIONSHIPS) as ChampionshipsFragment;
            
            if(championshipsFragment==null) return;
            
            var intent = new Android.Content.Intent(this, typeof(BetsChampionshipsScreen));
            intent.PutExtra(BetsChampionshipsScreen.EXTRA_SPORT_IDS, championshipsFragment.GetSportIds(championships_ids));
            this.StartActivity(intent);
            this.OverridePendingTransition(R.Animator.fade_in, R.Animator.fade_out);
        }
    }
}
