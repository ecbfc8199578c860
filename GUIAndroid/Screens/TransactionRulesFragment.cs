/*
 * Shows the transaction-rules HTML page in a WebView. The page is fetched through
 * HtmlContentManager when no copy is held, and the copy is saved in instance state so a recreated
 * fragment reuses it. OnResume either renders the held HTML or starts RefreshContent, and the
 * refresh menu item starts the same fetch. Each fetch adds its cancellation token to the inherited
 * ctsList.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Android.OS;
using Android.Views;
using Android.Webkit;
using Core.BL.Managers;

namespace GUIAndroid.Screens
{
	public class TransactionRulesFragment : RefreshableFragment
	{
		private const string CONTENT_STATE = "PAGE_CONTENT";
		private WebView _webViewContent;

		/// <summary>
		/// An empty string means no page has been loaded yet, and OnResume fetches in that case.
		/// </summary>
		private string _pageContent = "";
		
		public static TransactionRulesFragment NewInstance ()
		{
			return new TransactionRulesFragment () { Arguments = new Bundle () };
		}

		public override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);

			this.HasOptionsMenu = true;
			if (savedInstanceState != null)
			{
				_pageContent = savedInstanceState.GetString(CONTENT_STATE);
			}
		}

		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			return inflater.Inflate (Resource.Layout.WebView_Fragment, container, false);
		}
		
		public override void OnViewCreated (View view, Bundle savedInstanceState)
		{
			base.OnViewCreated (view, savedInstanceState);
			_webViewContent = view.FindViewById<WebView>(Resource.Id.webViewContent);
		}
		
		public override void OnSaveInstanceState (Bundle outState)
		{
			base.OnSaveInstanceState (outState);

			outState.PutString(CONTENT_STATE, _pageContent);
		}

		private async Task RefreshContent()
		{
			try
			{
				// This is called before the new token is added, so this request's token is not
				// among those cleared.
				ClearAsyncOperations();

				var responseToken = new CancellationTokenSource();
				ctsList.Add(responseToken);

				AdjustRefreshMenuItem();
				try
				{
					ShowLoading();
					var contentResult = await HtmlContentManager.GetHtmlContentTaskAsync(responseToken.Token, "transaction-rules");

					// The fragment may have been detached during the await. With no Activity, none
					// of the UI updates below run.
					if (Activity != null)
					{
						HideLoading();

						if (!responseToken.Token.IsCancellationRequested)
						{
							ctsList.Remove(responseToken);
						}
						AdjustRefreshMenuItem();

						if (!responseToken.Token.IsCancellationRequested)
						{
							if (contentResult.Error != null)
							{
								(Activity as SlidingMenuActivity).ShowErrorDetails(Resource.String.error_InternetConnection, contentResult.Error);
							}
							else
							{
								_pageContent = contentResult.Html;
								ShowData(_pageContent);
							}
						}

						// After a successful load the refresh item stays locked for three seconds.
						// Cancelling the token ends that delay early, and the
						// OperationCanceledException it raises is swallowed.
						if (contentResult.Error == null)
						{
							LockRefreshItem(true);
							try
							{
								if (!responseToken.Token.IsCancellationRequested)
								{
									await Task.Delay(3000, responseToken.Token);
								}
							}
							catch (OperationCanceledException) { }
						}
					}
				}
				finally
				{
					// This runs even when the fetch throws, so the refresh item is always unlocked
					// again.
					LockRefreshItem(false);
				}
				
				responseToken = null;
			}
			catch (Exception ex)
			{
				LogAnalyticsException(ex);
			}
		}
		
		public override void OnCreateOptionsMenu (IMenu menu, MenuInflater inflater)
		{
			inflater.Inflate (Resource.Menu.RefreshMenu, menu);
			
			refreshMenuItem = menu.FindItem (Resource.Id.actionRefresh);
			AdjustRefreshMenuItem ();

			base.OnCreateOptionsMenu (menu, inflater);
		}
		
		public override bool OnOptionsItemSelected (IMenuItem item)
		{
			switch (item.ItemId)
			{
				case Resource.Id.actionRefresh:
				{
					if (Activity != null)
					{
						// The handler returns true at once, while the fetch keeps running on the
						// UI thread.
						Activity.RunOnUiThread(async () => {
							await RefreshContent();
						});
					}
					return true;
				}
			}
			
			return base.OnOptionsItemSelected (item);
		}

		protected void ShowData(string pageContent)
		{
			// With a null base URL and history URL, the HTML is rendered as given, decoded as
			// UTF-8.
			_webViewContent.LoadDataWithBaseURL(null, pageContent, "text/html", "UTF-8", null);
		}

		public override async void OnResume()
		{
			base.OnResume();
			SetAnalyticsScreen("transaction-rules");

			try
			{
				if (string.IsNullOrEmpty(_pageContent))
				{
					await RefreshContent();
				}
				else
				{
					ShowData(_pageContent);
					HideLoading();
				}
			}
			catch (Exception ex)
			{
				LogAnalyticsException(ex);
			}
		}
	}
}
