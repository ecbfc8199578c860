/*
 * Shows the HTML fetched from HtmlContentManager under the key "ForgotYourPassword" in a WebView,
 * and keeps that HTML in pageContent so it can be shown again without another fetch. pageContent
 * is written to the instance-state bundle and read back in OnCreate. OnResume fetches only when
 * nothing is cached, and the refresh menu item runs the same fetch on the UI thread. Each fetch
 * registers its own cancellation source in ctsList. After a successful fetch it keeps the refresh
 * item locked for three seconds.
 */
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Webkit;
using Android.Graphics;
using Android.Text;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;
using Core.BL.Managers;
using Android.Views.InputMethods;

namespace GUIAndroid.Screens
{
    public class ForgotPasswordFragment : RefreshableFragment
    {
        #region Properties

        private WebView webView;

        /// <summary>
        /// An empty value means nothing is loaded yet; OnResume treats null (a missing bundle key)
        /// the same way and fetches again.
        /// </summary>
        private string pageContent = "";
        private const string PAGE_CONTENT = "PAGE_CONTENT";

        #endregion

        #region Initializing Methods

        /// <summary>
        /// Creates a new instance
        /// </summary>
        public static ForgotPasswordFragment NewInstance()
        {
            // The fragment takes no parameters, so its arguments bundle stays empty.
            return new ForgotPasswordFragment
            {
                Arguments = new Bundle()
            };
        }

        /// <summary>
        /// Handles the OnCreate event.
        /// </summary>
        /// <param name="savedInstanceState">Saved instance state.</param>
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Without this, OnCreateOptionsMenu is not called and the refresh item never appears.
            HasOptionsMenu = true;

            if (savedInstanceState != null)
            {
                pageContent = savedInstanceState.GetString(PAGE_CONTENT);
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // attachToRoot is false because the fragment framework attaches the returned view
            // itself.
            return inflater.Inflate(Resource.Layout.ForgotPasswordFragment, container, false);
        }


        public override void OnViewCreated(Android.Views.View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // webView exists only from here on, so ShowData must not run before OnViewCreated;
            // OnResume comes after it in the lifecycle.
            webView = view.FindViewById<WebView>(Resource.Id.ForgotPasswordFragment_WebView);
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            outState.PutString(PAGE_CONTENT, pageContent);
        }

        #endregion

        #region Abstract Methods Implementation

        private async Task GetPageData()
        {
            try
            {
                // When this cancels a pending load (returns true), the load is abandoned before any
                // token is created or the menu is touched.
                if (ClearAsyncOperations())
                    return;

                // The source goes into ctsList so that a later ClearAsyncOperations call can
                // cancel this load.
                var ct = new System.Threading.CancellationTokenSource();
                ctsList.Add(ct);

                AdjustRefreshMenuItem();

                try
                {
                    ShowLoading();
                    var result = await HtmlContentManager.GetHtmlContentTaskAsync(ct.Token, "ForgotYourPassword");

                    // Activity is null if the fragment was detached during the await; the UI steps
                    // are skipped, but the finally block still unlocks refresh.
                    if (Activity == null)
                        return;

                    HideLoading();

                    if (!ct.Token.IsCancellationRequested)
                        ctsList.Remove(ct);

                    AdjustRefreshMenuItem();

                    // A cancelled load is discarded, so a superseded request cannot overwrite the
                    // page or show a stale error.
                    if (!ct.Token.IsCancellationRequested)
                    {
                        if (result.Error != null)
                            ((SlidingMenuActivity)Activity).ShowErrorDetails(Resource.String.forgot_password, result.Error, null);
                        else
                        {
                            pageContent = result.Html;
                            ShowData(pageContent);
                        }
                    }

                    // REFRESH TIMER
                    if (result.Error == null)
                    {
                        // Refresh stays locked for 3000 ms after success; cancelling the token
                        // ends the wait early through the caught OperationCanceledException.
                        LockRefreshItem(true);
                        try
                        {
                            if (!ct.Token.IsCancellationRequested)
                                await Task.Delay(3000, ct.Token);
                        }
                        catch (OperationCanceledException)
                        {
                        }
                    }
                }
                finally
                {
                    // This runs whether the fetch succeeded, returned early or threw, so the
                    // refresh item is never left locked.
                    LockRefreshItem(false);
                }
                ct = null;
            }
            catch (Exception ex)
            {
                // Exceptions are logged and not rethrown; callers are async void, where an
                // unhandled exception would crash the app.
                LogAnalyticsException(ex);
            }
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            // Add menu items here
            inflater.Inflate(Resource.Menu.RefreshMenu, menu);

            // Refresh
            AdjustRefreshMenuItem();
            refreshMenuItem = menu.FindItem(Resource.Id.action_refresh);


            base.OnCreateOptionsMenu(menu, inflater);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.action_refresh:

                    // The handler returns true and consumes the tap even when there is no Activity
                    // to run the refresh.
                    if (Activity != null)
                        Activity.RunOnUiThread(Refresh);

                    return true;

                default:
                    return base.OnOptionsItemSelected(item);
            }
        }

        protected void ShowData(string pageContent)
        {
            // The HTML string is rendered directly, with no base URL and no history URL.
            webView.LoadDataWithBaseURL(null, pageContent, "text/html", "UTF8", null);
        }



        #endregion

        #region Methods

        /// <summary>
        /// Declared async void so it fits the Action parameter of RunOnUiThread.
        /// </summary>
        async void Refresh()
        {
            await GetPageData();
        }

        #endregion

        #region Lifecycle events
        public async override void OnResume()
        {
            base.OnResume();

            SetAnalyticsScreen("Forgot Your Password");

            // After a restore such as rotation, the cached HTML from the bundle is shown without a
            // network call.
            if (string.IsNullOrEmpty(pageContent))
                await GetPageData();
            else
            {
                ShowData(pageContent);
                HideLoading();
            }
        }
        #endregion
    }
}
