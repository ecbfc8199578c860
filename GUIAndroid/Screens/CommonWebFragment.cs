/*
 * Shows HTML fetched for an API section in a WebView and keeps the page and both section names
 * across recreation. NewInstance stores the sections in Arguments. OnCreate prefers saved state
 * and falls back to Arguments. OnViewCreated then redisplays cached HTML or calls LoadData.
 * LoadData and the refresh menu item share ctsList, refreshMenuItem and the loading and lock
 * helpers inherited from RefreshableFragment. OnResume reports the analytics section each time the
 * fragment resumes.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Webkit;
using Core.BL.Managers;
using System;
using System.Threading;
using System.Threading.Tasks;
using XamDroid.RefreshableLayout;

namespace GUIAndroid.Screens
{
    public class CommonWebFragment : RefreshableFragment
    {
        public const string PAGE_CONTENT_EXTRA = "PAGE_CONTENT";

        public const string API_SECTION_EXTRA = "API_SECTION";

        public const string ANALYTICS_SECTION_EXTRA = "ANALYTICS_SECTION";

        private string htmlContent = "";

        private string apiSection = "";

        private string analyticsSection = "";

        private WebView webView;

        public static CommonWebFragment NewInstance(string apiSection, string analyticsSection)
        {
            CommonWebFragment fragment = new CommonWebFragment
            {
                Arguments = new Bundle()
            };

            fragment.Arguments.PutString(API_SECTION_EXTRA, apiSection);
            fragment.Arguments.PutString(ANALYTICS_SECTION_EXTRA, analyticsSection);

            return fragment;
        }


        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            HasOptionsMenu = true;

            // Saved state wins over Arguments so that htmlContent is restored too; Arguments only
            // hold the two section names, never the page.
            if (savedInstanceState != null)
            {
                htmlContent = savedInstanceState.GetString(PAGE_CONTENT_EXTRA);
                apiSection = savedInstanceState.GetString(API_SECTION_EXTRA);
                analyticsSection = savedInstanceState.GetString(ANALYTICS_SECTION_EXTRA);
            }
            else
            {
                apiSection = Arguments.GetString(API_SECTION_EXTRA);
                analyticsSection = Arguments.GetString(ANALYTICS_SECTION_EXTRA);
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(GUIAndroid.Resource.Layout.CommonWebFragmentLayout, container, false);
            return view;
        }
        public override async void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            webView = view.FindViewById<WebView>(Resource.Id.CommonWebView);

            // A null or empty page, such as on first creation, triggers a fetch; otherwise the
            // cached HTML is shown without a request and the loading indicator is hidden directly.
            if (string.IsNullOrEmpty(htmlContent))
            {
                await LoadData();
            }
            else
            {
                ShowData(htmlContent);
                HideLoading();
            }
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            // Saving the HTML lets a recreated fragment redisplay the page from OnViewCreated
            // without fetching again.
            outState.PutString(PAGE_CONTENT_EXTRA, htmlContent);
            outState.PutString(API_SECTION_EXTRA, apiSection);
            outState.PutString(ANALYTICS_SECTION_EXTRA, analyticsSection);
        }

        private async Task LoadData()
        {
            try
            {
                // When ClearAsyncOperations returns true, no new load starts.
                if (ClearAsyncOperations())
                    return;

                // The source stays in ctsList while the request runs and is removed only if it was
                // not cancelled.
                var cts = new CancellationTokenSource();
                ctsList.Add(cts);

                AdjustRefreshMenuItem();

                try
                {
                    ShowLoading();

                    var htmlResult = await HtmlContentManager.GetHtmlContentTaskAsync(cts.Token, apiSection);

                    // If the fragment has lost its activity, no UI is touched; the finally block
                    // still unlocks the refresh item.
                    if (Activity == null)
                        return;

                    HideLoading();

                    if (!cts.Token.IsCancellationRequested)
                        ctsList.Remove(cts);

                    AdjustRefreshMenuItem();

                    // A cancelled load leaves htmlContent unchanged; an error is shown through the
                    // activity, which is cast to SlidingMenuActivity.
                    if (!cts.Token.IsCancellationRequested)
                        if (htmlResult.Error == null)
                        {
                            htmlContent = htmlResult.Html;
                            ShowData(htmlContent);
                        }
                        else
                            (Activity as SlidingMenuActivity).ShowErrorDetails(Resource.String.unable_to_get_data, htmlResult.Error, null);

                    // After a successful fetch the refresh item stays locked for 3000 ms, so a tap
                    // right after loading is blocked until three seconds pass; cancelling the
                    // token ends the wait early.
                    if (htmlResult.Error == null)
                    {
                        LockRefreshItem(true);

                        try
                        {
                            if (!cts.Token.IsCancellationRequested)
                                await Task.Delay(3000, cts.Token);
                        }
                        catch (OperationCanceledException)
                        {
                        }
                    }
                }
                finally
                {
                    LockRefreshItem(false);
                }
            }
            catch (Exception ex)
            {
                LogAnalyticsException(ex);
            }
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            inflater.Inflate(Resource.Menu.CommonWebForm_Menu, menu);

            // The item is stored so AdjustRefreshMenuItem and LockRefreshItem can act on it later.
            refreshMenuItem = menu.FindItem(Resource.Id.actionRefresh);
            AdjustRefreshMenuItem();

            base.OnCreateOptionsMenu(menu, inflater);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            var id = item.ItemId;

            if (id == Resource.Id.actionRefresh)
            {
                // The check skips the reload when the fragment is detached, yet the tap is still
                // reported as handled.
                if (Activity != null)
                    Activity.RunOnUiThread(async () => await LoadData());

                return true;
            }
            return base.OnOptionsItemSelected(item);
        }

        protected void ShowData(string pageContent)
        {
            // The HTML is loaded as UTF-8 with no base URL, so relative links in the page have no
            // base to resolve against.
            webView.LoadDataWithBaseURL(null, pageContent, "text/html", "utf-8", null);
        }

        public override void OnResume()
        {
            base.OnResume();
            SetAnalyticsScreen(analyticsSection);
        }
    }
}
