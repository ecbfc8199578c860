/*
 * Android screen that lists completed toto items one page at a time, with a pagination bar below
 * the list. OnResume, the refresh menu item, pull-to-refresh and page clicks all go through
 * GetTotoTask. GetTotoTask fetches the page in currPage, recomputes the page count and passes the
 * reply to GetPaginationResult, which rebinds the adapter. Tapping an item serializes it and opens
 * the distribution screen for it. The current page number is kept across recreation through the
 * saved-state bundle.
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
using MonoDroid.Pagination;
using Core;
using Core.BL;
using Core.BL.Managers;
using Core.Utils;
using Core.DL;

using Android.Runtime;

namespace GUIAndroid.Screens
{
    [Activity(Label = "", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.KeyboardHidden | ConfigChanges.ScreenSize)]
    public class CompletedTotoSelect : SlidingMenuActivity
    {
        private TotoListAdapter adapter;
        /// <summary>
        /// Keyed by toto id; the item-click handler looks items up here. It is replaced wholesale
        /// by each successful fetch.
        /// </summary>
        private Dictionary<long, TotoItem> totos;

        private int currPage = 1;

        /// <summary>
        /// Page size for the request and for the page-count division, so 300 total items give
        /// ceil(300/128) = 3 pages.
        /// </summary>
        private const int TOTO_RESULT_ITEM_COUNT = 128;

        private RecyclerView recyclerView;
        private RecyclerView.LayoutManager layoutManager;

        private PaginationView pagesView;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.CompletedTotoSelect);

            SetSlidingMenuView(Resource.Layout.BackgroundSliding);

            //Create sliding menu
            CreateSlidingMenu(Resource.String.CompletedToto);

            totos = new Dictionary<long, TotoItem>();

            //Initialize Toto list
            recyclerView = FindViewById<RecyclerView>(Resource.Id.recyclerView);
            //GetLayoutManager
            layoutManager = new LinearLayoutManager(this);
            recyclerView.SetLayoutManager(layoutManager);

            adapter = new TotoListAdapter(totos);
            //Set on events
            adapter.ItemClick += OnCompletedTotoClick;
            recyclerView.SetAdapter(adapter);

            // A fresh start shows page 1; a recreated activity gets back the page saved in
            // OnSaveInstanceState.
            if(bundle == null)
            {
                currPage = 1;
            } else
            {
                currPage = bundle.GetInt(EXTRA_CURRENT_PAGE);
            }

            pagesView = FindViewById<PaginationView>(Resource.Id.pagesView);
            //Events
            pagesView.PageClicked += OnPageClick;
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            outState.PutInt(EXTRA_CURRENT_PAGE, currPage);
        }

        protected override async void HandleRefresh(object sender, EventArgs e)
        {
            // A fetch is started here only while the refresher is not clickable; the spinner is
            // stopped either way.
            if (!refresher.Clickable)
            {
                await GetTotoTask();
            }

            refresher.Refreshing = false;
        }

        private async void OnPageClick(object sender, int a)
        {
            currPage = a;

            await GetTotoTask();
        }

        private async Task GetTotoTask()
        {
            try
            {
                // When ClearAsyncOperations returns true, no new request is started.
                if (ClearAsyncOperations())
                    return;

                //Add cancelation source
                CancellationTokenSource tSource = new CancellationTokenSource();
                // The token source is kept in the shared ctsList while the request runs and is
                // removed below only if it was not cancelled.
                ctsList.Add(tSource);

                var cancellationToken = tSource.Token;

                AdjustRefreshMenuItem();
                ShowLoading();

                try
                {
                    //Only 1 page
                    var result = await BetsManager.GetTotoListTaskAsync(cancellationToken, true, currPage, TOTO_RESULT_ITEM_COUNT, LanguageMapper.CurrentLanguage);

                    HideLoading();
                    if (!cancellationToken.IsCancellationRequested)
                        ctsList.Remove(tSource);

                    AdjustRefreshMenuItem();

                    if (result.Error == null)
                    {
                        //Recalculate pages count and restore current page
                        pagesView.Init((int)Math.Ceiling(result.TotalItemsCount / (double)TOTO_RESULT_ITEM_COUNT), currPage);
                    }

                    // A hidden screen skips binding. The finally block still unlocks the refresh
                    // item.
                    if (!isVisible)
                        return;

                    // A cancelled request's reply is dropped so that it cannot overwrite the list.
                    if (!cancellationToken.IsCancellationRequested)
                        GetPaginationResult(result.Reply, result.Error);

                    refresher.Refreshing = false;

                    // Keeps the refresh item locked for three seconds after a completed fetch. The
                    // finally block unlocks it even if the delay or anything earlier throws.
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
                // Exceptions stop here and are logged rather than rethrown, because every caller
                // is an async void handler.
                LogAnalyticsException(ex);
            }
        }

        private void GetPaginationResult(Dictionary<long, TotoItem> reply, CallError error)
        {
            if (error != null)
            {
                ShowErrorDetails(Resource.String.DataRetrievalProblem, error);
                return;
            }

            // The reply becomes the new backing dictionary. On an error the previous list and
            // dictionary stay as they were.
            totos = reply;

            HideHint();

            // An empty reply shows a hint but still reaches the adapter, so the old rows are
            // cleared.
            if (totos.Count < 1)
                ShowHint(Resource.String.NoInternetCompletedTotoScreen);

            adapter.SetData(totos);
            adapter.NotifyDataSetChanged();
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.refreshmenu, menu);

            // Stored for the drawer handlers, which hide it while the drawer is open and show it
            // again when the drawer closes.
            refreshMenuItem = menu.FindItem(Resource.Id.action_refresh);
            AdjustRefreshMenuItem();

            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            int id = item.ItemId;

            switch (id)
            {
                case Resource.Id.action_refresh:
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

            SetAnalyticsScreen("CompletedTotoSelect");

            await GetTotoTask();
        }

        protected override void OnPause()
        {
            Logging.Log("CompletedTotoSelect OnPause");
            base.OnPause();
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

        //Start CompletedTotoDistribution
        private void OnCompletedTotoClick(object sender, TotoItem e)
        {
            var totoScreen = new Intent(this, typeof(CompletedTotoDistribution));

            totoScreen.PutExtra(CompletedTotoDistribution.EXTRA_TOTO_ID, e.Id);
            // The item is looked up by its id in the current dictionary and sent binary-serialized
            // alongside the id.
            totoScreen.PutExtra(CompletedTotoDistribution.EXTRA_TOTO, Serializer.BinarySerializeObject(totos[e.Id]));
            StartActivity(totoScreen);
            OverridePendingTransition(Resource.Animation.anim_slide_right, Resource.Animation.anim_no_animation);
        }

        /// <summary>
        /// Bundle key under which currPage is saved and restored.
        /// </summary>
        public const string EXTRA_CURRENT_PAGE = "CURRENT_PAGE";
    }
}
