/*
 * Shows a paged, expandable list of calculated bets for one selected date, loaded through
 * OperationsManager. The current page, picked date, date map and last modify index are shared by
 * the date buttons, the menu, the pagination view and the calendar screen. Each of these sets the
 * page or date and then calls LoadData. LoadData registers a cancellation token source, awaits the
 * server call, and rebuilds the list, pagination and date buttons only while the screen is
 * visible. The calendar returns its choice through OnActivityResult, and the next OnResume reloads
 * unless IsFiltered was set there.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using Android.Views;
using Core.BL.Managers;
using Core.Utils;
using Core.BL;
using System;
using System.Collections.Generic;
using MonoDroid.Pagination;
using System.Linq;
using Core.DL;
using System.Threading;
using System.Threading.Tasks;
using XamDroid.ExpandableRecyclerView;

namespace GUIAndroid.Screens
{
    /// <summary>
    /// ConfigurationChanges keeps the activity instance across rotation and keyboard changes, so
    /// the fields below survive without being written to the bundle.
    /// </summary>
    [Activity(Label = "", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.KeyboardHidden | ConfigChanges.ScreenSize)]
    public class CalcualtedBets : AuthorizationRequiredActivity
    {
        CalcualtedBetsAdapter adapter;
        ExpandableListView expandableListView;
        IMenuItem expandItem, collapseItem;
        int currentPage;
        DateTime? pickedDate;
        /// <summary>
        /// Maps each date that has bets to a long value that is sent to the calendar as "bonuses";
        /// the first and last keys are the ends that disable the previous and next buttons.
        /// </summary>
        Dictionary<DateTime, long> availableDates;
        /// <summary>
        /// Holds the bets currently shown; LoadData replaces the whole dictionary with result.Items
        /// rather than filling it.
        /// </summary>
        Dictionary<long, CommonBet> Betslist;
        Button dateSelect;
        Button buttonPrevious;
        Button buttonNext;
        /// <summary>
        /// Taken from result.HttpModifyDate after each successful load and sent back with the next
        /// request; refresh resets it to 0 before reloading.
        /// </summary>
        long lastModifyIndex;
        PaginationView pagination;

        /// <summary>
        /// Page size for the request and for the page count, e.g. 130 total items gives
        /// Math.Ceiling(130 / 64.0) = 3 pages.
        /// </summary>
        const int countPerPage = 64;
        /// <summary>
        /// When true, OnResume skips its automatic reload; OnActivityResult is the only place that
        /// changes it after creation.
        /// </summary>
        bool IsFiltered;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetSupportProgressBarVisibility(false);
            SetContentView(Resource.Layout.CalcualtedBets);
            SetSlidingMenuView(Resource.Layout.SlidingMenu);
            CreateSlidingMenu(Resource.String.CalculatedBets);

            Betslist = new Dictionary<long, CommonBet>();
            // The adapter starts with this same dictionary, but LoadData later swaps the field, so
            // every load calls adapter.SetData to keep the two in step.
            adapter = new CalcualtedBetsAdapter(this, Betslist);
            availableDates = new Dictionary<DateTime, long>();

            expandableListView = FindViewById<ExpandableListView>(Resource.Id.expandableListView1);
            expandableListView.SetAdapter(adapter);

            // Pages are 1-based, both in the request and in pagination.Init.
            currentPage = 1;
            pickedDate = null;

            dateSelect = FindViewById<Button>(Resource.Id.selectDateButton);
            dateSelect.Click += OnDateClickHandler;
            buttonPrevious = FindViewById<Button>(Resource.Id.buttonPrevious);
            buttonPrevious.Click += OnPreviousClickHandler;
            buttonNext = FindViewById<Button>(Resource.Id.buttonNext);
            buttonNext.Click += OnNextClickHandler;

            pagination = FindViewById<PaginationView>(Resource.Id.pagination);
            pagination.PageClicked += (sender, index) => OnPageClicked(sender, index);

            IsFiltered = false;
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            if (resultCode == Result.Ok)
            {
                // Results for other request codes return early and leave IsFiltered unchanged.
                if (requestCode != 0)
                    return;

                // If the calendar sent no date, today's date is used instead.
                DateTime d = Utils.ConvertFromUnixTimestamp(data.GetLongExtra("selectedDate", Utils.ConvertToUnixTimestamp(DateTime.Today)), 0);
                if (availableDates.ContainsKey(d))
                {
                    // Picking the same date sets IsFiltered, so OnResume does not reload. A new
                    // date clears the list and resets to page 1 with IsFiltered false, so OnResume
                    // loads the new pickedDate.
                    IsFiltered = pickedDate == d;
                    pickedDate = d;
                    if (IsFiltered)
                        return;

                    Betslist.Clear();
                    currentPage = 1;
                    return;
                }
            }
            // A cancelled calendar, or a date missing from availableDates, sets IsFiltered so the
            // current list stays as it is on resume.
            IsFiltered = true;
        }

        /// <summary>
        /// While loading, all three buttons are disabled. For example, with keys d1, d2, d3 and
        /// pickedDate d1, previous is disabled and next is enabled.
        /// </summary>
        void UpdateDateButtons(bool isLoading)
        {
            dateSelect.Enabled = !isLoading && availableDates.Keys.Count > 0;
            buttonPrevious.Enabled = !isLoading && availableDates.Keys.Count > 0 && pickedDate != availableDates.Keys.First();
            buttonNext.Enabled = !isLoading && availableDates.Keys.Count > 0 && pickedDate != availableDates.Keys.Last();
        }

        void OnDateClickHandler(object sender, EventArgs e)
        {
            Intent calendar = new Intent(this, typeof(DateSelectScreen));
            // pickedDate.Value throws when no date is set; the button is enabled only once
            // availableDates has keys.
            calendar.PutExtra("selectedDate", Utils.ConvertToUnixTimestamp(pickedDate.Value));
            calendar.PutExtra("dates", availableDates.Keys.Select(d => Utils.ConvertToUnixTimestamp(d)).ToArray());
            // Dates and values come from the same dictionary, so the two arrays line up by index.
            calendar.PutExtra("bonuses", availableDates.Values.ToArray());
            calendar.PutExtra("from", Utils.ConvertToUnixTimestamp(availableDates.Keys.First()));
            // Request code 0 matches the check in OnActivityResult.
            StartActivityForResult(calendar, 0);
        }

        async void OnNextClickHandler(object sender, EventArgs e)
        {
            // Moves one step forward from the current date in key order; if pickedDate is not
            // among the keys, nothing happens.
            int index = availableDates.Keys.ToList().IndexOf(pickedDate.Value);
            if (index > -1)
            {
                index++;
                if (index < availableDates.Keys.Count)
                {
                    currentPage = 1;
                    // Passing true makes LoadData clear the list first; pickedDate itself changes
                    // only when the load succeeds.
                    await LoadData(availableDates.Keys.ElementAt(index), true);
                }
            }
        }

        async void OnPreviousClickHandler(object sender, EventArgs e)
        {
            // Mirrors the next handler one step back; index 0 has no previous date, so nothing
            // loads.
            int index = availableDates.Keys.ToList().IndexOf(pickedDate.Value);
            if (index > -1)
            {
                index--;
                if (index > -1)
                {
                    currentPage = 1;
                    await LoadData(availableDates.Keys.ElementAt(index), true);
                }
            }
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.menu_calcbets_container, menu);

            // Kept so AdjustRefreshMenuItem and the drawer handlers can show, hide or lock the
            // refresh item.
            refreshMenuItem = menu.FindItem(Resource.Id.menu_refresh);
            expandItem = menu.FindItem(Resource.Id.action_expand);
            collapseItem = menu.FindItem(Resource.Id.action_collapse);


            AdjustRefreshMenuItem();

            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch(item.ItemId)
            {
                case Resource.Id.action_expand:
                    if (Betslist != null)
                    {
                        // Loops once per entry in Betslist, expanding group positions 0 to
                        // Count-1.
                        for (var i = 0; i < Betslist.Count; i++)
                            expandableListView.ExpandGroup(i);
                    }
                    break;
                case Resource.Id.action_collapse:
                    if (Betslist != null)
                    {
                        for (var i = 0; i < Betslist.Count; i++)
                            expandableListView.CollapseGroup(i);
                    }
                    break;
                case Resource.Id.menu_refresh:
                    // Cleared so the refresh request does not send the previous modify index.
                    lastModifyIndex = 0;
                    // Only a page change makes LoadData clear the list first; refreshing page 1
                    // keeps the old items visible while loading.
                    bool pageChanged = currentPage != 1;
                    currentPage = 1;
                    RunOnUiThread(async () => { await LoadData(pickedDate, pageChanged); });
                    break;
                default:
                    return base.OnOptionsItemSelected(item);
            }

            return true;                      
        }

        protected override async void OnResume()
        {
            base.OnResume();

            SetAnalyticsScreen("CalculatedBets");
            HighlightItem(MenuItemId.CalculatedBets);
            // On the first start pickedDate is null, which lets LoadData pick the first available
            // date.
            if (AuthorizationManager.IsAuthorized && !IsFiltered)
                await LoadData(pickedDate, false);
        }

        protected override async void HandleRefresh(object sender, EventArgs e)
        {
            // Reloads only when the refresher is not clickable; the spinner is cleared in both
            // cases.
            if (!refresher.Clickable)
                await LoadData(pickedDate, false);
            refresher.Refreshing = false;
        }

        async Task LoadData(DateTime? date, bool isFiltered)
        {
            try
            {
                // When ClearAsyncOperations returns true, the whole load is skipped.
                if (!ClearAsyncOperations())
                {
                    UpdateDateButtons(true);
                    // The list is emptied up front when no date is given, when the date differs
                    // from pickedDate, or when isFiltered is true. Otherwise the old items stay
                    // until the result arrives.
                    if (!date.HasValue || pickedDate != date.Value || isFiltered)
                    {
                        Betslist.Clear();
                        adapter.SetData(Betslist);
                        adapter.NotifyDataSetChanged();
                    }

                    CancellationTokenSource tokenSource = new CancellationTokenSource();
                    // The token source is added to ctsList before AdjustRefreshMenuItem runs, so
                    // the menu reflects the pending request.
                    ctsList.Add(tokenSource);
                    AdjustRefreshMenuItem();

                    try
                    {
                        ShowLoading();
                        OperationsManager.GetCalcualtedBetsCompletedEventArgs result = await OperationsManager.GetCalcualtedBetsTaskAsync(tokenSource.Token, currentPage, countPerPage, date, lastModifyIndex, LanguageMapper.CurrentLanguage);
                        HideLoading();

                        CancellationToken cancellationToken = tokenSource.Token;
                        // A source that was cancelled is left in ctsList; only a completed,
                        // uncancelled one is removed.
                        if (!cancellationToken.IsCancellationRequested)
                            ctsList.Remove(tokenSource);
                        AdjustRefreshMenuItem();

                        if (result.Error == null)
                        {
                            lastModifyIndex = result.HttpModifyDate;
                            // Pagination is rebuilt only on success, so an error leaves the
                            // previous page count shown.
                            pagination.Init((int)Math.Ceiling(((double)result.TotalItemsCount) / countPerPage), currentPage);
                        }                        
                        

                        // If the screen is no longer visible, the result is not applied to the
                        // list, though pagination and lastModifyIndex were already updated.
                        if (isVisible)
                        {
                            refresher.Refreshing = false;
                            if (result.Error != null)
                            {
                                cancellationToken = tokenSource.Token;
                                if (!cancellationToken.IsCancellationRequested)
                                    ShowErrorDetails(Resource.String.FailedToLoadData, result.Error, async () => await LoadData(date, isFiltered));
                            }
                            else
                            {
                                HideErrorDetails();
                                if (result.Items.Count < 1)
                                    ShowHint(Resource.String.NoItemsToShow);
                                else
                                    HideHint();


                                // Dates are replaced only when the server sent some, and in
                                // reverse of its order, so the map's first key is the server's
                                // last entry.
                                if (result.AvailableDates.Count > 0)
                                {
                                    availableDates.Clear();
                                    foreach (var key in result.AvailableDates.Reverse())
                                        availableDates.Add(key.Key, key.Value);
                                }

                                // With no date requested, the first available date becomes the
                                // picked one, as on the first load.
                                if ((date == null) && availableDates.Keys.Count > 0)
                                    date = availableDates.Keys.First();

                                Betslist = result.Items;
                                adapter.SetData(Betslist);
                                adapter.NotifyDataSetChanged();
                                // pickedDate is only assigned here, after a successful load.
                                pickedDate = date;
                                if (pickedDate != null)
                                    dateSelect.Text = ((DateTime)pickedDate).ToShortDateString();
                            }

                            UpdateDateButtons(false);

                            if (result.Error == null)
                            {
                                // After success the refresh item stays locked for three seconds
                                // before the finally block unlocks it, which spaces out repeated
                                // refreshes.
                                LockRefreshItem(true);
                                await Task.Delay(3000);
                            }
                        }
                    }
                    finally
                    {
                        // Runs even on error or exception, so the refresh item is never left
                        // locked.
                        LockRefreshItem(false);
                    }
                  
                }
            }
            catch(Exception e)
            {
                // Exceptions are logged and swallowed; every caller is an async void handler,
                // where an escaping exception would not reach any caller.
                LogAnalyticsException(e);
            }
        }

        protected override void OnStop()
        {
            base.OnStop();
        }

        protected override void OnDrawerOpened(object sender, ActionBarDrawerEventArgs e)
        {
            base.OnDrawerOpened(sender, e);

            // The refresh, expand and collapse items are hidden while the drawer is open and shown
            // again when it closes.
            refreshMenuItem.SetVisible(false);
            expandItem.SetVisible(false);
            collapseItem.SetVisible(false);
        }

        protected override void OnDrawerClosed(object sender, ActionBarDrawerEventArgs e)
        {
            base.OnDrawerClosed(sender, e);
            
            refreshMenuItem.SetVisible(true);
            expandItem.SetVisible(true);
            collapseItem.SetVisible(true);
        }

        /// <summary>
        /// Clicking a different page clears the list before loading; clicking the current page
        /// reloads it without clearing.
        /// </summary>
        async void OnPageClicked(object sender, int page)
        {
            bool pageChanged = currentPage != page;
            currentPage = page;
            await LoadData(pickedDate, pageChanged);
        }        
    }
}
