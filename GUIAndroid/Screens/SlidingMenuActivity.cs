/*
 * Runs a base activity that places each screen's layout inside a drawer shell with a toolbar, an
 * expandable navigation menu, an account panel, a language picker and a version/update panel.
 * OnCreate applies the stored locale and inflates the shell. Subclasses then call SetContentView
 * to fill the content frame, and CreateSlidingMenu and SetSlidingMenuView to wire the drawer,
 * which OnResume relies on when it subscribes to static manager events and rebuilds the menu
 * through AdjustSlidingMenuItems. Background work is tracked in ctsList, which drives the refresh
 * item's spinner and is cancelled on pause. Two local broadcast receivers, registered between
 * OnStart and OnStop, pass update-check results and paypass warnings to handlers on the UI thread.
 */
using System;
using System.Linq;
using System.Threading;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.OS;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Views;
using Android.Animation;
using Android.Webkit;
using Android.Widget;
using Android.Views.Animations;
using Android.Support.V4.Content;
using Android.Support.V4.Widget;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Core.BL.Managers;
using Core.BL;
using Core.DL;
using Android.Support.V4.App;
using GUIAndroid.Screens;
using System.Globalization;
using System.IO;
using AlertDialog = Android.Support.V7.App.AlertDialog;

namespace GUIAndroid.Screens
{
	/// <summary>
	/// Base class for drawer screens; subclasses get the shell layout, the menu, dialogs and the
	/// progress helpers, and override the virtual hooks (HandleRefresh, StartUpdate, OnDrawerOpened
	/// and OnDrawerClosed, the receiver callbacks) to add their own behaviour.
	/// </summary>
	public class SlidingMenuActivity : ErrorDialogActivity
	{
    //Sliding menu
    protected View _viewMenu;
    /// <summary>
    /// The frame that the overridden SetContentView inflates subclass layouts into; it is null
    /// until OnCreate has run, and while it is null SetContentView does nothing.
    /// </summary>
    protected FrameLayout _viewContent;

    //Left panel adapters
    IconsMenuAdapter panelAdapter;

		//Toolbar title value
		string titleValue;

    //Toolbar
    protected Android.Support.V7.Widget.Toolbar toolbar;
    /// <summary>
    /// Title text view; clicking it goes back while the drawer is closed, and it shows the app name
    /// while the drawer is open.
    /// </summary>
    protected TextView toolbar_title;
		protected ImageView toolbar_logo;
		/// <summary>
		/// Toolbar progress bar with Max set to 10000 in CreateSlidingMenu, so SetSupportProgress
		/// takes values on a 0..10000 scale.
		/// </summary>
		protected ProgressBar toolbar_progress;

    //Progress bar
    protected View progressFrame;

    //Menu
    protected DrawerLayout drawer;
    /// <summary>
    /// Drawer toggle that OnOptionsItemSelected checks first and OnPostCreate syncs; its open and
    /// close events drive the toolbar and menu visibility changes.
    /// </summary>
    protected BcActionBarDrawerToggle drawerToggle;
    protected ExpandableListView drawerList;
		/// <summary>
		/// Top-level menu groups keyed by id, rebuilt from scratch by AdjustSlidingMenuItems; the
		/// adapter reads this same dictionary, and SelectItem and HighlightItem address groups by
		/// their position in it through ElementAt.
		/// </summary>
		private Dictionary<MenuItemId, IconMenuItem> menuItems;

		//Confirm exit dialog
		protected AlertDialog confirmExitDialog;
		/// <summary>
		/// Kept so OnStop can dismiss the logout confirmation dialog if it is still showing.
		/// </summary>
		protected AlertDialog confirmLogoutDialog;

		//Update dialog
		protected AlertDialog updateDialog;
		
		//Activity visibility
		protected bool isVisible = false;

		//UI controls 
		protected ImageView btnExit;
		protected ImageView btnWarning;
		protected ImageView btnRefreshInfo;
		protected Button btnAuthorize;
		protected Button btnRegister;
		private LinearLayout pnlUserInfo;
		private TextView txtInfo;
		/// <summary>
		/// Second account line; it is shown only for the verified states with at least one
		/// operation, where it carries the current bets sum.
		/// </summary>
		private TextView txtBetsSum;

		//Menu items
		protected IMenuItem settingsMenuItem;
		protected IMenuItem helpMenuItem;
		protected IMenuItem homeScreenMenuItem;
		protected IMenuItem appExitMenuItem;
		/// <summary>
		/// Must be assigned by a subclass (it is not looked up in OnCreateOptionsMenu) before
		/// AdjustRefreshMenuItem or LockRefreshItem have any effect.
		/// </summary>
		protected IMenuItem refreshMenuItem;

		//Version panel
		LinearLayout pnlVersion;

		//Version update panel
		LinearLayout pnlUpdate;

		//Process cancellation
		protected List<CancellationTokenSource> ctsList;

		//Paypass warning dialog
		protected AlertDialog paypassWarningDialog;

		//Broadcast receivers
		protected VersionCheckReceiver versionCheckReceiver;
		protected PaypassWarningReceiver paypassWarningReceiver;
		/// <summary>
		/// Local broadcast manager used to register both receivers in OnStart and unregister them
		/// in OnStop.
		/// </summary>
		protected LocalBroadcastManager lbm;

		//Language
		public static readonly Dictionary<string, string> BELTETRA_LANGUAGES = new Dictionary<string, string>
		{
			{ i.a(6891), i.a(6754) },
			{ i.a(6856), i.a(6739) },
			{ i.a(6854), i.a(6731) }
		};

		/// <summary>
		/// Applies the stored language and country to the JVM default locale, the resources
		/// configuration, LanguageMapper and the current thread culture. When nothing is stored
		/// yet, it first stores either the system pair or the default pair.
		/// </summary>
		protected void LoadAppLocale()
		{
			// Any exception in the whole sequence is swallowed, so a failure leaves whichever
			// locale steps had already run in place and gives no error to the caller.
			try
			{
				// An empty stored language means the user has never picked one. The system
				// language is used when it is one of BELTETRA_LANGUAGES, otherwise the default pair
				// is stored.
				if (string.IsNullOrEmpty(SettingsManager.localSettings.GetString(i.a(6904), ""))) //Если в локальных настройках пусто
				{
					//Локаль не менялась. Установить либо из системных настроек, либо задать по умолчанию
					if (BELTETRA_LANGUAGES.ContainsKey(Java.Util.Locale.Default.Language))
						SettingsManager.localSettings.PutValue(i.a(6904), Java.Util.Locale.Default.Language).PutValue(i.a(6899), Java.Util.Locale.Default.Country).Commit();
					else
						SettingsManager.localSettings.PutValue(i.a(6904), i.a(6891)).PutValue(i.a(6899), i.a(6884)).Commit();
				}

				// The defaults here matter only if the settings are missing; after the block above
				// a language has normally been stored.
				string _iso1Lang = SettingsManager.localSettings.GetString(i.a(6904), i.a(6891));
				string _iso1Country = SettingsManager.localSettings.GetString(i.a(6899), i.a(6884));

				var newLocale = new Java.Util.Locale(_iso1Lang, _iso1Country);

				// The new locale is pushed into the base context's resources, so strings and
				// layouts inflated afterwards use it.
				Java.Util.Locale.Default = newLocale;
				var config = new Android.Content.Res.Configuration() { Locale = newLocale };
				BaseContext.Resources.UpdateConfiguration(config, BaseContext.Resources.DisplayMetrics);

				//Для внутреннего маппинга строк LanguageMapper
				LanguageMapper.CurrentLanguage = newLocale.ISO3Language;

				//Для отправки данных на сервер в заголовке
				Thread.CurrentThread.CurrentCulture = new CultureInfo(string.Format(i.a(6881), _iso1Lang, _iso1Country));
			}
			catch (Exception) { }
		}

    //Refresher
    protected SwipeRefreshLayout refresher;

    //Refresh handler
    protected virtual async void HandleRefresh(object sender, EventArgs e)
    {

    }
    //End refresh

    protected override void OnCreate (Bundle bundle)
		{
			// Note the order: the locale must be loaded before the shell layout is inflated,
			// otherwise the shell's strings would use the previous configuration.
			base.OnCreate (bundle);

			LoadAppLocale();

			// base.SetContentView is called explicitly because this class overrides SetContentView
			// to inject into the content frame; the unqualified call would find _viewContent still
			// null and inflate nothing.
			base.SetContentView (Resource.Layout.SlidingMenu);

			//Создать меню
			_viewMenu = FindViewById(Resource.Id.left_drawer);

			//Создать контент
			_viewContent = FindViewById<FrameLayout>(Resource.Id.content_frame);

			//Process cancellation
			ctsList = new List<CancellationTokenSource>();

			//Create VersionCheckReceiver instance
			versionCheckReceiver = new VersionCheckReceiver();
			// The receivers are created once here, but they are registered only between OnStart
			// and OnStop, so their events fire only while the activity is started.
			versionCheckReceiver.VersionCheckCompleted += OnUpdatesChecked;

			//Createy PaypassWarningReceiver instance
			paypassWarningReceiver = new PaypassWarningReceiver();
			paypassWarningReceiver.PaypassWarning += OnPaypassWarning;

			//LocalBroadcastManager instance
			lbm = LocalBroadcastManager.GetInstance(this);
    }

		/// <summary>
		/// Subscribes to static manager events while the screen is in the foreground; OnPause
		/// removes the same four handlers, so each resume adds each handler once.
		/// </summary>
		protected override void OnResume()
		{
			base.OnResume();

			// Loads the cart before the menu is rebuilt below, so the cart state is current when
			// the panel is drawn.
			GuiApp.LoadCart(this);

			isVisible = true;

			// These events are static, so they keep a reference to this activity until OnPause
			// unsubscribes.
			Core.BL.Managers.AuthorizationManager.AuthorizationChanged += OnAuthorizationChanged;
			Core.BL.Managers.AuthorizationManager.AccountInfoChanged += OnAccountInfoChanged;
			Core.BL.Managers.HybridCartManager.CartChanged += OnCartChanged;
			Core.BL.Managers.NotificationsManager.NotificationsChanged += OnNotificationsChanged;

			// Requires that CreateSlidingMenu and SetSlidingMenuView have already run, since
			// menuItems, the account labels, btnWarning and ivLanguage are filled there.
			AdjustSlidingMenuItems(AuthorizationManager.IsAuthorized);

			AdjustLanguageState();

			AdjustPaypassWarningIcon();
		}

		/// <summary>
		/// Undoes OnResume: removes the static event handlers, closes the paypass dialog, cancels
		/// tracked operations and saves the cart.
		/// </summary>
		protected override void OnPause()
		{
			base.OnPause();

			Core.BL.Managers.HybridCartManager.CartChanged -= new Core.BL.Managers.HybridCartManager.CartChangedHandler(OnCartChanged);
			Core.BL.Managers.AuthorizationManager.AccountInfoChanged -= OnAccountInfoChanged;
			Core.BL.Managers.AuthorizationManager.AuthorizationChanged -= OnAuthorizationChanged;

			// Dismissing fires the dialog's DismissEvent, which sets paypassWarningDialog back to
			// null, so a later resume can show it again.
			if (paypassWarningDialog != null)
				paypassWarningDialog.Dismiss();

			isVisible = false;

			Core.BL.Managers.NotificationsManager.NotificationsChanged -= new Core.BL.Managers.NotificationsManager.NotificationsChangedHandler(OnNotificationsChanged);

			// Cancels every tracked operation that is still running, so no background work
			// outlives the visible screen.
			ClearAsyncOperations();
			
			GuiApp.SaveCart(this);
		}

		/// <summary>
		/// Registers both receivers on the local broadcast manager; each registration is paired
		/// with an unregister in OnStop.
		/// </summary>
		protected override void OnStart()
		{
			base.OnStart();

			// The version-check filter is created with priority -1000; the paypass filter below
			// uses the default priority.
			var filter = new IntentFilter(i.a(27398)) { Priority = -1000 };
			lbm.RegisterReceiver(versionCheckReceiver, filter);

			lbm.RegisterReceiver(paypassWarningReceiver, new IntentFilter(i.a(28342)));
		}

		/// <summary>
		/// Dismisses any open confirmation or update dialog and clears the field, so the next
		/// request builds a new dialog rather than reusing one tied to a stopped window.
		/// </summary>
		protected override void OnStop()
		{
			base.OnStop();

			//Cancel exit dialog
			if (confirmExitDialog != null)
			{
				confirmExitDialog.Dismiss();
				confirmExitDialog = null;
			}

			//Cancel logout dialog
			if (confirmLogoutDialog != null)
			{
				confirmLogoutDialog.Dismiss();
				confirmLogoutDialog = null;
			}

			//Cancel updating dialog
			if (updateDialog != null)
			{
				updateDialog.Dismiss();
				updateDialog = null;
			}

			// The receivers are unregistered here so they stop being called while the activity is
			// not started; OnStart registers them again.
			lbm.UnregisterReceiver(paypassWarningReceiver);
			lbm.UnregisterReceiver(versionCheckReceiver);
		}

		/// <summary>
		/// Cancels every tracked source that is non-null and not yet cancelled, then empties the
		/// list. It returns true if at least one source was cancelled. Example: [cancelled A, B,
		/// null] cancels B, clears the list and returns true; [cancelled A] returns false and
		/// leaves A in the list.
		/// </summary>
		public bool ClearAsyncOperations()
		{
			var _cts = from cts in ctsList
								 where cts != null
								 where !cts.IsCancellationRequested
								 select cts;

			// The query is lazy; it is copied into a list before any Cancel call because Cancel
			// changes IsCancellationRequested, which the query filters on.
			var _toRemove = _cts.ToList();
			if (_toRemove.Count > 0)
			{
				foreach (var cts in _toRemove)
				{
					if (cts != null)
						cts.Cancel();
				}

				// The whole list is cleared, including null and already cancelled entries, but
				// only when something was cancelled.
				ctsList.Clear();
				return true;
			}

			return false;
		}

		/// <summary>
		/// Tracked sources stay in ctsList until RemoveCts or ClearAsyncOperations; while the list
		/// is non-empty the refresh item spins, and tapping it cancels all of them.
		/// </summary>
		public void AddCts(CancellationTokenSource cts)
		{
			ctsList.Add(cts);
		}

		public void RemoveCts(CancellationTokenSource cts)
		{
			ctsList.Remove(cts);
		}

		/// <summary>
		/// Cached animator for the refresh button's alpha fade, created lazily by
		/// AdjustRefreshMenuItem or LockRefreshItem on Honeycomb or later.
		/// </summary>
		protected ViewPropertyAnimator refreshEnableAnimator;

		/// <summary>
		/// The drawer toggle gets the first chance to handle the tap, so the hamburger/home button
		/// opens or closes the drawer and never reaches the switch.
		/// </summary>
		public override bool OnOptionsItemSelected(IMenuItem item)
		{
      if (drawerToggle != null)
      {
        if (drawerToggle.OnOptionsItemSelected(item))
          return true;
      }

			switch (item.ItemId)
			{
				case Resource.Id.action_goto2main:
					// ClearTask together with NewTask replaces the whole task with a fresh
					// MainScreen as its only activity.
					StartActivity(new Intent(this, typeof(MainScreen)).AddFlags(ActivityFlags.ClearTask).AddFlags(ActivityFlags.NewTask));
					OverridePendingTransition(Resource.Animation.anim_bcscreen_back_show, Resource.Animation.anim_bcscreen_back_hide);
					return true;

				case Resource.Id.action_preferences:
					OpenPreferences();
					return true;
				case Resource.Id.action_exit:
					ConfirmApplicationExit();
					return true;
			}
			// Items not handled here, including the refresh item, go to the base class; subclasses
			// override this to handle them.
			return base.OnOptionsItemSelected(item);
		}

		/// <summary>
		/// Brings an existing preferences screen to the front (ReorderToFront, ClearTop) rather
		/// than stacking a second one, and reports the screen to analytics.
		/// </summary>
		private void OpenPreferences()
		{
			StartActivity(new Intent(this, typeof(PreferencesScreen)).AddFlags(ActivityFlags.ReorderToFront).AddFlags(ActivityFlags.ClearTop));
			OverridePendingTransition(Resource.Animation.anim_bcscreen_show, Resource.Animation.anim_bcscreen_hide);
			SetAnalyticsScreen(i.a(6829));
		}

    /// <summary>
    /// Installs the custom refresh action view once, then starts the rotation while tracked
    /// operations exist. Call it again whenever ctsList changes, because the spin state is read
    /// from ctsList.Count at call time.
    /// </summary>
    public void AdjustRefreshMenuItem()
    {
      if (refreshMenuItem != null)
      {
        if (refreshMenuItem.ActionView == null)
        {
          // SetActionView runs only the first time, so the click handler below is attached once
          // per menu item.
          refreshMenuItem.SetActionView(Resource.Layout.action_refresh);
          refreshMenuItem.ActionView.Click += (sender, e) =>
          {
            // While operations are running, a tap cancels them all; otherwise an enabled item
            // routes through OnOptionsItemSelected as if the menu item itself had been tapped.
            if (ctsList.Count > 0)
              ClearAsyncOperations();
            else if (refreshMenuItem.IsEnabled)
              OnOptionsItemSelected(refreshMenuItem);
          };
        }
        
        // ViewPropertyAnimator needs Honeycomb or later, so on older versions no fade animator is
        // created.
        if (Build.VERSION.SdkInt >= BuildVersionCodes.Honeycomb)
        {
          if (refreshEnableAnimator == null)
            refreshEnableAnimator = refreshMenuItem.ActionView.FindViewById<ImageButton>(Resource.Id.IBtnRefreshAction).Animate();
        }

				// The spin runs only while tracked operations exist; when ctsList is empty, any
				// running animation is simply left to end.
				if (ctsList.Count > 0 && Build.VERSION.SdkInt >= BuildVersionCodes.Honeycomb)
				{
					var _rotateAnimation = AnimationUtils.LoadAnimation(this, Resource.Animation.anim_rotate_indefinitely_halfsecondperturn);

					// The restart handler is attached only when the view has no animation yet, so
					// repeated calls do not add duplicate handlers.
					if (refreshMenuItem.ActionView.Animation == null)
					{
						refreshMenuItem.ActionView.Animation = _rotateAnimation;

						//Restart animation to continuous rotate
						refreshMenuItem.ActionView.Animation.AnimationEnd += (sender, e) => 
						{
							if (ctsList.Count > 0)
								refreshMenuItem.ActionView.StartAnimation(e.Animation);
						};
					}

					// Each call starts the newly loaded rotation, whether or not a handler was
					// attached above.
					refreshMenuItem.ActionView.StartAnimation(_rotateAnimation);
				}
			}
		}

		/// <summary>
		/// Locking fades the refresh button to 25% alpha over 500 ms and disables both the button
		/// and the menu item; unlocking fades it back to full alpha and enables them. When a
		/// SwipeRefreshLayout is bound, its clickable flag and colour scheme are switched too.
		/// </summary>
		protected void LockRefreshItem(bool doLock)
		{
			if (refreshMenuItem != null)
			{
				// 0.25 alpha when locked, fully opaque otherwise.
				float _toAlpha = (doLock) ? (float)0.25 : 1;
				if (Build.VERSION.SdkInt >= BuildVersionCodes.Honeycomb)
				{
					if (refreshEnableAnimator == null)
						refreshEnableAnimator = refreshMenuItem.ActionView.FindViewById<ImageButton>(Resource.Id.IBtnRefreshAction).Animate();
					// Cancelling first stops a fade that is still running, so the new target alpha
					// replaces it instead of queuing.
					refreshEnableAnimator.Cancel();
					refreshEnableAnimator.Alpha(_toAlpha);
					refreshEnableAnimator.SetDuration(500);
				}

				// Assumes the action view was already installed by AdjustRefreshMenuItem; the menu
				// item alone is not enough.
				refreshMenuItem.ActionView.FindViewById<ImageButton>(Resource.Id.IBtnRefreshAction).Enabled = !doLock;
				refreshMenuItem.SetEnabled(!doLock);

				// Unlocked sets red/orange colours and Clickable false; locked sets blue colours
				// and Clickable true.
				if (refresher != null)
				{
					if (doLock == false)
					{
						refresher.Clickable = false;
						refresher.SetColorSchemeResources(Android.Resource.Color.HoloRedLight, Android.Resource.Color.HoloOrangeLight);
					}
					else
					{ 
						refresher.Clickable = true;
						refresher.SetColorSchemeResources(Android.Resource.Color.HoloBlueDark, Android.Resource.Color.HoloBlueLight);
					}
				}
			}
		}

		/// <summary>
		/// Called by VersionCheckReceiver and run on the UI thread. A completed check shows the
		/// update panel for Minor and Major, hides it for None and leaves it unchanged for any
		/// other value. An incomplete check shows a toast. pnlUpdate comes from SetSlidingMenuView,
		/// which must have run first.
		/// </summary>
		public virtual void OnUpdatesChecked(UpdateManager.UpdateAvailabilityEnum check_result, bool check_completed)
		{
			RunOnUiThread(() =>
			{
				if (check_completed)
				{
					switch (check_result)
					{
						case UpdateManager.UpdateAvailabilityEnum.None:
							pnlUpdate.Visibility = ViewStates.Gone;
							break;
						// Minor and Major have the same effect here; both just show the panel.
						case UpdateManager.UpdateAvailabilityEnum.Minor:
							pnlUpdate.Visibility = ViewStates.Visible;
							break;
						case UpdateManager.UpdateAvailabilityEnum.Major:
							pnlUpdate.Visibility = ViewStates.Visible;
							break;
						default:
							break;
					}
				}
				else
				{
					// Reached when the broadcast's completed flag is false, which is also the
					// receiver's default when the extra is missing.
					Toast.MakeText(this, Resource.String.txt_AddControl_Early_Label, ToastLength.Long).Show();
				}
			});
		}

		/// <summary>
		/// Raised by PaypassWarningReceiver; moved to the UI thread because it may create and show
		/// a dialog.
		/// </summary>
		public virtual void OnPaypassWarning()
		{
			RunOnUiThread(() =>
			{
				ShowPaypassWarningIfNeeded();
			});
		}

		/// <summary>
		/// Cart changes only refresh the drawer adapter; the menu structure is not rebuilt.
		/// </summary>
		private void OnCartChanged()
		{
			RunOnUiThread(() =>
			{
				panelAdapter.NotifyDataSetChanged();
			});
		}

		/// <summary>
		/// Account info changes rebuild the menu and the warning icon from the current
		/// authorization state.
		/// </summary>
		private void OnAccountInfoChanged(Core.BL.AccountInfo accountInfo)
		{
			RunOnUiThread(() =>
			{
				AdjustSlidingMenuItems(AuthorizationManager.IsAuthorized);
				AdjustPaypassWarningIcon();
			});
		}

		/// <summary>
		/// Uses the flag passed with the event rather than rereading
		/// AuthorizationManager.IsAuthorized.
		/// </summary>
		private void OnAuthorizationChanged(bool is_authorized)
    {
			RunOnUiThread(() =>
			{
				AdjustSlidingMenuItems(is_authorized);
			});
		}

		/// <summary>
		/// A rebuild is needed because the Notifications group is added only when the notification
		/// count is above zero.
		/// </summary>
		private void OnNotificationsChanged()
		{
			RunOnUiThread(() =>
			{
				AdjustSlidingMenuItems(AuthorizationManager.IsAuthorized);
			});
		}
		//End global events handlers

		//Handle sliding menu version panel
		private void OnMyVersionButtonClick(object sender, EventArgs e)
		{
			// The drawer is closed before the preferences screen starts, so it is not left open on
			// return.
			drawer.CloseDrawer((int)GravityFlags.Left);

			OpenPreferences();
			// Forces a garbage collection after the new screen is started.
			System.GC.Collect();
		}

		//Handle sliding menu exit button click
		private void OnExitButtonClick(object sender, EventArgs e)
		{
			// Asks for confirmation before logging out; cancel does nothing and yes calls
			// OnLogoutConfirmed.
			var builder = new AlertDialog.Builder(this)
				.SetPositiveButton(GetString(Resource.String.btn_yes), OnLogoutConfirmed)
				.SetNegativeButton(GetString(Resource.String.txt_Cancel), delegate { })
				.SetTitle(Resource.String.btn_Logout);
			// Stored so OnStop can dismiss it.
			confirmLogoutDialog = builder.Show();
		}

		/// <summary>
		/// Logs out, asks PeriodicTasksService to act on the action set below, and resets three
		/// local settings to false, an empty string and 0 in one commit.
		/// </summary>
		private void OnLogoutConfirmed(object sender, DialogClickEventArgs e)
		{
			AuthorizationManager.Logout();

			// The service intent is built from ApplicationContext, so it does not depend on this
			// activity staying alive.
			var intent = new Intent(ApplicationContext, typeof(GUIAndroidService.PeriodicTasksService));
			intent.SetAction(i.a(27573));
			StartService(intent);

			SettingsManager.localSettings.PutValue(i.a(26947), false).PutValue(i.a(26933), "").PutValue(i.a(6710), 0).Commit();
		}

		/// <summary>
		/// Shows a non-cancelable dialog titled with the stored version code (shown as -1 if none
		/// is stored); OK goes through OnUpdateConfirmed and the negative button only closes the
		/// dialog.
		/// </summary>
		private void OnVersionPanelClick(object sender, EventArgs e)
		{
			drawer.CloseDrawer((int)GravityFlags.Left);

			// Any earlier update dialog is dismissed first, so at most one is open and the field
			// always points to the visible one.
			if (updateDialog != null)
			{
				updateDialog.Dismiss();
				updateDialog = null;
			}

			long _DeviceVersionCode = SettingsManager.localSettings.GetLong(i.a(28236), -1);

			AlertDialog.Builder _builder = new AlertDialog.Builder(this);
			_builder.SetTitle(string.Format(GetString(Resource.String.txt_Current_Version), _DeviceVersionCode));
			_builder.SetMessage(Resource.String.txt_Dialog_Update_InProgress);
			// SetCancelable(false) means back or an outside tap cannot close it; the user must
			// pick a button.
			_builder.SetCancelable(false)
							.SetPositiveButton(Resource.String.txt_Dialog_Btn_Ok, OnUpdateConfirmed)
							.SetNegativeButton(Resource.String.txt_Dialog_Btn_Resethost, delegate { });

			updateDialog = _builder.Create();
			updateDialog.Show();
		}

		private void OnUpdateConfirmed(object sender, DialogClickEventArgs e)
		{
			// The downloader state is reset only when it is not in the Downloading state, so a
			// running download keeps its progress.
			if (UpdateManager.DownloaderState != UpdateManager.UpdateDownloader.StateEnum.Downloading)
				UpdateManager.ResetDownloaderState();

			StartUpdate();
		}

		/// <summary>
		/// Virtual so a subclass can start the update differently; this version brings MainScreen
		/// to the front with the update action and the boolean extra set to false.
		/// </summary>
		protected virtual void StartUpdate()
		{
			// ReorderToFront plus ClearTop reuses an existing MainScreen instead of starting a
			// second copy.
			Intent intent = new Intent(this, typeof(MainScreen)).AddFlags (ActivityFlags.ReorderToFront).AddFlags (ActivityFlags.ClearTop);
			intent.SetAction(i.a(27280));
			intent.PutExtra (i.a(27292), false);
			StartActivity (intent);
			this.OverridePendingTransition (Resource.Animation.anim_bcscreen_back_show, Resource.Animation.anim_bcscreen_back_hide);
		}
		//End menu panel

		// Wrapper for SetContentView
		public override void SetContentView(int layoutResId)
		{
			// Does nothing until OnCreate has set _viewContent. Each call inflates the layout and
			// appends it, so earlier views stay in the frame.
			if (_viewContent != null)
			{
				// A null parent means the layout's root layout parameters are not applied against
				// the frame when inflating.
				View _v = LayoutInflater.Inflate(layoutResId, null);

				//Привязать refresher
				refresher = _v.FindViewById<SwipeRefreshLayout>(Resource.Id.swipe_refresh_layout);
				// If the layout has a SwipeRefreshLayout, a pull calls the virtual HandleRefresh,
				// which subclasses override to do the work.
				if (refresher != null)
				{
					refresher.SetColorSchemeResources(Android.Resource.Color.HoloBlueLight, Android.Resource.Color.HoloBlueDark);
					refresher.Refresh += HandleRefresh;
				}
				//End refresher
				
				_viewContent.AddView(_v);

        // The progress overlay is looked up after adding, so it can come from either the shell or
        // the layout just added; ShowLoading and HideLoading skip it when it is missing.
        progressFrame = _viewContent.FindViewById<View>(Resource.Id.content_frame_progress);
			}
		}

		//sets the sliding menu. 
		public void SetSlidingMenuView(int layoutResId)
		{
			// Wires the version and update panels and the language icon in the drawer; it returns
			// early when the shell has no drawer view.
			if (_viewMenu == null)
				return;

			pnlVersion = _viewMenu.FindViewById<LinearLayout>(Resource.Id.slidingPanelVersion);
			pnlVersion.Click += OnMyVersionButtonClick;

			pnlUpdate = _viewMenu.FindViewById<LinearLayout>(Resource.Id.PanelMyVersion);
			pnlUpdate.Click += OnVersionPanelClick;

			//Dynamic version label
			long _DeviceVersionCode = SettingsManager.localSettings.GetLong(i.a(28236), 0);

			int _CurrentVersionCode = 0;
			try
			{
				// If reading the package info fails, the installed code stays 0 and the error goes
				// to analytics.
				_CurrentVersionCode = PackageManager.GetPackageInfo(PackageName, 0).VersionCode;
			}
			catch (Exception e)
			{
				LogAnalyticsException(e);
			}

			// The update panel shows only when the stored code is greater than the installed one.
			// Example: installed 120, stored 125 gives Visible; stored 0 (nothing stored) gives
			// Gone.
			pnlUpdate.Visibility = _CurrentVersionCode < _DeviceVersionCode ? ViewStates.Visible : ViewStates.Gone;

      // ivLanguage must be assigned before AdjustLanguageState, which OnResume also calls.
      ivLanguage = pnlVersion.FindViewById<ImageView>(Resource.Id.IViewMyVersionLanguage);
			AdjustLanguageState();
			ivLanguage.Click += OnLanguageChooserClick;
		}

    /// <summary>
    /// Sets the flag icon from a drawable whose resource name is built from the stored language, or
    /// the system language when none is stored; any failure is logged to analytics and the icon is
    /// left unchanged.
    /// </summary>
    protected void AdjustLanguageState()
    {
      try
      {
				// GetIdentifier resolves the resource by name at run time, so adding a language
				// needs a drawable whose name follows this format.
				int id = Resources.GetIdentifier(string.Format(i.a(6873), SettingsManager.localSettings.GetString(i.a(6904), Java.Util.Locale.Default.Language) ), i.a(4122), PackageName);
				ivLanguage.SetImageResource(id);
			}
			catch (System.Exception e)
      {
				LogAnalyticsException(e);
			}
		}

		/// <summary>
		/// Opens a list dialog over the language table with the current language marked; choosing a
		/// row calls OnLanguageChangeClick with that row's position.
		/// </summary>
		private void OnLanguageChooserClick(object sender, EventArgs e)
		{
			var builder = new AlertDialog.Builder(this);
			builder.SetTitle(Resource.String.txt_Language_Select);
			// The stored language is passed so the adapter can mark the current choice, falling
			// back to the system language when none is stored.
			builder.SetAdapter(new LanguageAdapter(this, BELTETRA_LANGUAGES, SettingsManager.localSettings.GetString(i.a(6904), Java.Util.Locale.Default.Language)), OnLanguageChangeClick);
			langDialog = builder.Show();
		}

		/// <summary>
		/// e.Which is the chosen row position, which ApplyLanguage turns into a language and
		/// country pair.
		/// </summary>
		private void OnLanguageChangeClick(object s, DialogClickEventArgs e)
		{
			langDialog.Dismiss();

			ApplyLanguage(e.Which);

			langDialog = null;
		}

		protected int iLastUsedLanguage;
		/// <summary>
		/// Set in SetSlidingMenuView; used by AdjustLanguageState.
		/// </summary>
		protected ImageView ivLanguage;
		/// <summary>
		/// Holds the open language dialog so the click handler can dismiss it; it is null when no
		/// dialog is open.
		/// </summary>
		protected AlertDialog langDialog;

		/// <summary>
		/// Stores the chosen language and country, applies them, then restarts the app's task at
		/// MainScreen so every screen is recreated with the new resources.
		/// </summary>
		protected void ApplyLanguage(int code)
		{
			string _sLang = string.Empty;
			string _sCountry = string.Empty;

			// Positions 0, 1 and 2 map to fixed pairs; any other value falls back to the same pair
			// as 0.
			switch (code)
			{
				case 0:
					_sLang = i.a(6891);
					_sCountry = i.a(6884);
					break;
        case 1:
          _sLang = i.a(6856);
					_sCountry = i.a(6853);
          break;
        case 2:
          _sLang = i.a(6854);
					_sCountry = i.a(6851);
          break;
        default:
					_sLang = i.a(6891);
					_sCountry = i.a(6884);
					break;
      }

			//Сохранить язык
      SettingsManager.localSettings.PutValue(i.a(6904), _sLang).PutValue(i.a(6899), _sCountry).Commit();

      // Suppresses the transition animation for the restart below.
      OverridePendingTransition(0, 0);

			// The locale is applied in this process before the restart, so the new MainScreen
			// inflates with it.
			LoadLanguage(_sLang, _sCountry);

      // NewTask with ClearTask removes every existing activity in the task, so no screen keeps the
      // old language.
      var intent = new Intent (this, typeof(MainScreen)).AddFlags (ActivityFlags.ReorderToFront).AddFlags(ActivityFlags.NewTask).AddFlags(ActivityFlags.ClearTask);
      Finish();
      StartActivity(intent);
		}

		/// <summary>
		/// Applies a locale the same way LoadAppLocale does, but without its try/catch, so a
		/// failure (such as CultureInfo rejecting the formatted name) goes up to the caller.
		/// </summary>
		protected void LoadLanguage(string language, string country)
		{
			var newLocale = new Java.Util.Locale(language, country);
			Java.Util.Locale.Default = newLocale;
			var config = new Android.Content.Res.Configuration() { Locale = newLocale };
			BaseContext.Resources.UpdateConfiguration(config, BaseContext.Resources.DisplayMetrics);

			//Для внутреннего маппинга строк LanguageMapper
			LanguageMapper.CurrentLanguage = newLocale.ISO3Language;

			//Для отправки данных на сервер в заголовке
			Thread.CurrentThread.CurrentCulture = new CultureInfo(string.Format(i.a(6881), language, country));
		}

		//Toolbar title listener
		protected virtual void OnClickableTitleClicked(object sender, EventArgs e)
        {
			//Вернуть назад на вышестоящую ActionBar
			OnBackPressed();
		}

		/// <summary>
		/// Resolves the title resource to a string, then does the same setup as the string
		/// overload.
		/// </summary>
		protected void CreateSlidingMenu(int clickableActivityTitleRes)
		{
      CreateSlidingMenu(GetString(clickableActivityTitleRes));
    }

    /// <summary>
    /// Wires the drawer's account controls, the toolbar, the drawer layout and the expandable menu
    /// list. It must run after the shell and the subclass layout are inflated and before OnResume,
    /// since AdjustSlidingMenuItems uses menuItems, panelAdapter and the controls set here.
    /// </summary>
    protected void CreateSlidingMenu(string clickableActivityTitle)
    { 
      // Looked up on the whole activity rather than _viewMenu; the user panel click below forwards
      // to this image.
      var imgAccountInfo = FindViewById<ImageView>(Resource.Id.IViewMenuAccountInfo);
      imgAccountInfo.Click += OnAccountInfoButtonClick;

		  btnExit = _viewMenu.FindViewById<ImageView>(Resource.Id.IViewMenuExit);
		  btnExit.Click += OnExitButtonClick;

		  btnWarning = _viewMenu.FindViewById<ImageView>(Resource.Id.IViewMenuExitWarning);
		  btnWarning.Click += OnWarningButtonClick;

		  btnRefreshInfo = _viewMenu.FindViewById<ImageView>(Resource.Id.IViewMenuRefreshInfo);
		  btnRefreshInfo.Click += OnGetAccountInfoButtonClick;

		  btnAuthorize = _viewMenu.FindViewById<Button>(Resource.Id.IBtnMenuAuthorize);
		  btnAuthorize.Click += OnLoginButtonClick;

		  btnRegister = _viewMenu.FindViewById<Button>(Resource.Id.IBtnMenuRegister);
		  btnRegister.Click += OnRegisterButtonClick;

			txtInfo = _viewMenu.FindViewById<TextView>(Resource.Id.txtAccountInfo);
			txtBetsSum = _viewMenu.FindViewById<TextView>(Resource.Id.txtBets);
			pnlUserInfo = _viewMenu.FindViewById<LinearLayout>(Resource.Id.pnlMenuUserInfo);
			// Tapping anywhere on the user panel acts as a tap on the account info image.
			pnlUserInfo.Click += (sender, e) => imgAccountInfo.PerformClick();
			
			toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbarMain);
			toolbar_title = FindViewById<TextView>(Resource.Id.toolbarTitle);

			// titleValue is kept so OnDrawerClosed can restore the title after the drawer has
			// shown the app name.
			titleValue = clickableActivityTitle;
      if (toolbar_title != null)
      {
			  toolbar_title.Text = titleValue;
			  toolbar_title.Click += OnClickableTitleClicked;
      }

			toolbar_logo = FindViewById<ImageView>(Resource.Id.toolbarLogo);
			// The toolbar becomes the support action bar, so OnCreateOptionsMenu's items and the
			// drawer toggle attach to it.
			SetSupportActionBar(toolbar);
			toolbar_progress = FindViewById<ProgressBar>(Resource.Id.toolbar_progress);
			// Progress is on a 0..10000 scale; for example SetSupportProgress(5000) shows half.
			toolbar_progress.Max = 10000;

			//Sliding menu setup
			drawer = FindViewById<DrawerLayout>(Resource.Id.drawer_layout);
			drawer.SetDrawerShadow(Resource.Drawable.drawer_shadow, (int)GravityFlags.Start);
			drawerList = _viewMenu.FindViewById<ExpandableListView>(Resource.Id.drawerlistView);

			// The adapter holds this same dictionary instance, so later Clear and Add calls in
			// AdjustSlidingMenuItems are what it shows after NotifyDataSetChanged.
			menuItems = new Dictionary<MenuItemId, IconMenuItem>();
			panelAdapter = new IconsMenuAdapter(this, menuItems);

			// Group taps go to the two-argument SelectItem, which either opens a leaf or toggles a
			// group; child taps go straight to navigation.
			drawerList.GroupClick += (sender, e) => SelectItem(e.GroupPosition, e.Id);
      drawerList.ChildClick += (sender, e) => SelectItem(e.GroupPosition, e.ChildPosition, e.Id);

			drawerList.SetAdapter(panelAdapter);

			// The two string resources are the accessibility descriptions for opening and closing
			// the drawer.
			drawerToggle = new BcActionBarDrawerToggle(
													this,
													drawer,
													toolbar,
													Resource.String.start_menu,
													Resource.String.exit_menu);

			drawerToggle.DrawerOpened += new ActionBarDrawerChangedEventHandler(OnDrawerOpened);
			drawerToggle.DrawerClosed += new ActionBarDrawerChangedEventHandler(OnDrawerClosed);

			// Registering the toggle as the drawer listener is what makes DrawerOpened and
			// DrawerClosed fire.
			drawer.SetDrawerListener(drawerToggle);

			AdjustSlidingMenuIndicatorPosition(drawerList);
		}

		private void OnWarningButtonClick(object sender, EventArgs e)
		{
			ShowPaypassWarning();
		}

		/// <summary>
		/// Disables the refresh button, spins it while account info loads, then re-enables it 3
		/// seconds after the request ends, so a new request can start at most once per load plus
		/// three seconds.
		/// </summary>
		private async void OnGetAccountInfoButtonClick(object sender, EventArgs e)
		{
			bool stopAnimation = true;

			// The button is disabled and dimmed to 0.5 alpha at once, so a second tap during the
			// load is ignored.
			btnRefreshInfo.Enabled = false;
			btnRefreshInfo.Alpha = 0.5f;

			// The handler below captures this call's stopAnimation, so each rotation keeps
			// restarting only until its own request completes.
			if (Build.VERSION.SdkInt >= BuildVersionCodes.Honeycomb)
			{
				var _rotateAnimation = AnimationUtils.LoadAnimation(this, Resource.Animation.anim_rotate_indefinitely_halfsecondperturn);
				btnRefreshInfo.StartAnimation(_rotateAnimation);

				//Restart animation to continuous rotate
				btnRefreshInfo.Animation.AnimationEnd += (s, args) =>
				{
					// Each time the rotation ends it is restarted, until the flag is set after the
					// await.
					if (!stopAnimation)
						btnRefreshInfo.StartAnimation(args.Animation);
				};
			}

			// Cleared just before the request so the first end of the animation restarts it while
			// loading.
			stopAnimation = false;
			await AuthorizationManager.GetAccountInfoTaskAsync(CancellationToken.None, LanguageMapper.CurrentLanguage, false);
			stopAnimation = true;

			// The 3-second wait lets the last rotation finish before the button is enabled again.
			await Task.Delay(3000);

			// Any exception while re-enabling the button is ignored.
			try
			{
				btnRefreshInfo.Enabled = true;
				btnRefreshInfo.Alpha = 1f;
			}
			catch (Exception) { }
		}

		/// <summary>
		/// Closes the drawer, then opens the authorization screen with the forward transition.
		/// </summary>
		private void OnLoginButtonClick(object sender, EventArgs e)
		{
			drawer.CloseDrawer((int)GravityFlags.Left);

			StartActivity(typeof(AuthorizationScreen));
			OverridePendingTransition(Resource.Animation.anim_bcscreen_show, Resource.Animation.anim_bcscreen_hide);
		}

		private void OnRegisterButtonClick(object sender, EventArgs e)
		{
			drawer.CloseDrawer((int)GravityFlags.Left);

			// Same screen as login, with an action set on the intent.
			StartActivity(new Intent(this, typeof(AuthorizationScreen)).SetAction(i.a(6686)));
			OverridePendingTransition(Resource.Animation.anim_bcscreen_show, Resource.Animation.anim_bcscreen_hide);
		}

		private void OnAccountInfoButtonClick(object sender, EventArgs e)
		{
			drawer.CloseDrawer((int)GravityFlags.Left);

			StartActivity(new Intent(this, typeof(AccountInfo)).AddFlags(ActivityFlags.ReorderToFront).AddFlags(ActivityFlags.ClearTop));
			OverridePendingTransition(Resource.Animation.anim_bcscreen_show, Resource.Animation.anim_bcscreen_hide);
		}

    /// <summary>
    /// Shows the paypass message in a non-cancelable dialog, unless the message is blank or a
    /// dialog is already open. Confirming stores the account id, status and reset date, which
    /// ShowPaypassWarningIfNeeded later compares against.
    /// </summary>
    protected void ShowPaypassWarning()
		{
			if (string.IsNullOrWhiteSpace(AuthorizationManager.accountInfo.Paypass.Message))
				return;

			using (var builder = new AlertDialog.Builder(this))
			{
				// The field is non-null only while a dialog exists (DismissEvent clears it), so at
				// most one warning is shown at a time.
				if (paypassWarningDialog != null)
					return;

				builder.SetIcon(Android.Resource.Drawable.IcDialogAlert)
					.SetTitle(Resource.String.msg_Paypass_Warning_Title)
					.SetMessage(AuthorizationManager.accountInfo.Paypass.Message)
					.SetPositiveButton(GetString(Resource.String.msg_Paypass_Reset_Later), delegate
					{
						//to nothing
					})
					.SetNegativeButton(GetString(Resource.String.msg_Paypass_Reset_Complete), delegate
					{
						// The reset date is stored as a Unix timestamp and the status as its enum
						// name; ShowPaypassWarningIfNeeded reads them back the same way.
						SettingsManager.localSettings.PutValue(i.a(28377), AuthorizationManager.accountInfo.Id)
											.PutValue(i.a(28357), AuthorizationManager.accountInfo.Paypass.Status.ToString())
											.PutValue(i.a(28398), Core.Utils.Utils.ConvertToUnixTimestamp(AuthorizationManager.accountInfo.Paypass.ResetDate, 0L))
											.Commit();
					});

				// The positive (later) button stores nothing, so the warning comes back on the
				// next check.
				paypassWarningDialog = builder.Create();

				paypassWarningDialog.SetCancelable(false);
				// Clearing the field on dismiss is what allows a later warning; OnPause relies on
				// this when it dismisses the dialog.
				paypassWarningDialog.DismissEvent += delegate
				{
					paypassWarningDialog = null;
				};
				paypassWarningDialog.Show();
			}
		}

		/// <summary>
		/// The warning icon shows for the ResetCompleted and ResetPending statuses and is hidden
		/// for every other status.
		/// </summary>
		protected void AdjustPaypassWarningIcon()
		{
			if (AuthorizationManager.accountInfo.Paypass.Status == AuthorizationManager.PaypassStatus.ResetCompleted)
				btnWarning.Visibility = ViewStates.Visible;
			else if (AuthorizationManager.accountInfo.Paypass.Status == AuthorizationManager.PaypassStatus.ResetPending)
				btnWarning.Visibility = ViewStates.Visible;
			else
				btnWarning.Visibility = ViewStates.Gone;
		}

    /// <summary>
    /// Updates the icon, then shows the warning only for the two reset statuses and only when the
    /// stored reset date or status differs from the account's. Example: stored ResetPending with
    /// the same date, account now ResetCompleted, and the dialog is shown.
    /// </summary>
    protected void ShowPaypassWarningIfNeeded()
		{
			AdjustPaypassWarningIcon();

			// Any other status returns here, after the icon has been updated.
			if (AuthorizationManager.accountInfo.Paypass.Status != AuthorizationManager.PaypassStatus.ResetCompleted
				&& AuthorizationManager.accountInfo.Paypass.Status != AuthorizationManager.PaypassStatus.ResetPending)
				return;

			// These defaults are compared when nothing is stored, so a first check with a real
			// reset date normally shows the warning.
			DateTime _resetDate = DateTime.MinValue;
			AuthorizationManager.PaypassStatus _resetStatus = AuthorizationManager.PaypassStatus.NA;
			try
			{
				_resetDate = Core.Utils.Utils.ConvertFromUnixTimestamp(SettingsManager.localSettings.GetLong(i.a(28398), 0), 0L);
				// If parsing fails, the out value becomes the enum's default value, not
				// necessarily the NA set above.
				Enum.TryParse<AuthorizationManager.PaypassStatus>(SettingsManager.localSettings.GetString(i.a(28357), ""), out _resetStatus);
			}
			catch (Exception) { }

			// The stored account id is not compared here; only the date and status decide.
			if (_resetDate != AuthorizationManager.accountInfo.Paypass.ResetDate || _resetStatus != AuthorizationManager.accountInfo.Paypass.Status)
				ShowPaypassWarning();
		}

    /// <summary>
    /// No-op when the toolbar has no progress bar; values use the 0..10000 range set in
    /// CreateSlidingMenu.
    /// </summary>
    public void SetSupportProgress(int progress)
    {
      if (toolbar_progress != null)
        toolbar_progress.Progress = progress;
    }

    public void SetSupportProgressBarVisibility(bool visible)
		{
			if (toolbar_progress != null)
				toolbar_progress.Visibility = visible ? ViewStates.Visible : ViewStates.Gone;
		}

    /// <summary>
    /// Reflects the last value set through SetSupportProgressBarIndeterminate, not the view itself.
    /// </summary>
    public bool IsProgressBarIndeterminate { get { return progress_bar_indeterminate; } }
    private bool progress_bar_indeterminate = false;

    /// <summary>
    /// The flag changes only when the progress bar exists, so the property stays in step with the
    /// view.
    /// </summary>
    public void SetSupportProgressBarIndeterminate(bool indeterminate)
    {
      if (toolbar_progress != null)
      {
        toolbar_progress.Indeterminate = indeterminate;
        progress_bar_indeterminate = indeterminate;
      }
    }

    /// <summary>
    /// Unlike the indeterminate flag, this one is updated even when no progress bar exists.
    /// </summary>
    public bool IsProgressBarIndeterminateVisible { get { return progress_bar_visible; } }
    private bool progress_bar_visible = false;

    /// <summary>
    /// Shows or hides the same toolbar progress bar and records the requested state.
    /// </summary>
    public void SetSupportProgressBarIndeterminateVisibility(bool visible)
    {
      SetSupportProgressBarVisibility(visible);
      progress_bar_visible = visible;
    }

    /// <summary>
    /// Only refreshes the drawer adapter; the menu contents are not rebuilt.
    /// </summary>
    protected void AdjustHelpdeskMessagesMenuItem()
    {
			panelAdapter.NotifyDataSetChanged();
		}

		/// <summary>
		/// Keeps the title in titleValue as well, so closing the drawer restores this title rather
		/// than the one passed to CreateSlidingMenu.
		/// </summary>
		public override void SetTitle(int titleId)
		{
			var title = GetString(titleId);
			titleValue = title;
			if (toolbar_title != null)
				toolbar_title.Text = titleValue;
		}

		/// <summary>
		/// Rebuilds the drawer from scratch: first hides every account label, then shows those that
		/// fit the login and verification state, refills menuItems in display order and expands the
		/// groups that have no children. Unauthorized gives ten groups (eleven with toto): four
		/// betting and score groups, calendar, helpdesk, cashboxes, rules, about and exit.
		/// </summary>
		protected void AdjustSlidingMenuItems(bool is_authorized)
		{
			// Clearing and refilling keeps the groups in insertion order, which is the order the
			// positions in SelectItem and HighlightItem refer to.
			menuItems.Clear();

			var txtUserName = _viewMenu.FindViewById<TextView>(Resource.Id.txtUserName);
			txtUserName.Visibility = ViewStates.Gone;

			var txtAccountId = _viewMenu.FindViewById<TextView>(Resource.Id.txtAccountId);
			txtAccountId.Visibility = ViewStates.Gone;

			var imgAccountInfo = _viewMenu.FindViewById<ImageView>(Resource.Id.IViewMenuAccountInfo);
			imgAccountInfo.Visibility = ViewStates.Gone;
			txtInfo.Visibility = ViewStates.Gone;
			txtBetsSum.Visibility = ViewStates.Gone;

			// The login panel and the user panel are switched as a pair, so only one of them is
			// visible.
			FindViewById(Resource.Id.pnlMenuAuthorize).Visibility = is_authorized ? ViewStates.Gone : ViewStates.Visible;
			FindViewById(Resource.Id.pnlMenuUserInfo).Visibility = is_authorized ? ViewStates.Visible : ViewStates.Gone;

			ImageView imgSlidingRight = FindViewById<ImageView>(Resource.Id.imgSlidingRight);
			ImageView imgSlidingLeft = FindViewById<ImageView>(Resource.Id.IViewMenuExitWarning);

			// Authorized users get the user panel, the exit button, an optional Notifications
			// group, an account history group with children, the cart and the four betting and
			// score groups.
			if (is_authorized)
			{
				//User panel
				pnlUserInfo.Visibility = ViewStates.Visible;
				btnAuthorize.Visibility = ViewStates.Gone;
				imgAccountInfo.Visibility = ViewStates.Visible;
				btnExit.Visibility = ViewStates.Visible;
				txtInfo.Visibility = ViewStates.Visible;
				txtInfo.Text = "";
				txtBetsSum.Text = "";

				// The name, id and status lines are filled only when account info is loaded;
				// otherwise they stay hidden or blank.
				if (AuthorizationManager.accountInfo != null)
				{
          txtUserName.Visibility = ViewStates.Visible;
					txtUserName.Text = AuthorizationManager.accountInfo.Login;

					txtAccountId.Text = string.Format(i.a(5026), AuthorizationManager.accountInfo.Id);
					// Ids of zero or less keep their space but are not shown (Invisible rather
					// than Gone).
					txtAccountId.Visibility = AuthorizationManager.accountInfo.Id > 0 ? ViewStates.Visible : ViewStates.Invisible;

					string _sSymbol;
					// The currency symbol is looked up for the current language and the account's
					// type; the result is used only in the balance lines below.
					Core.Utils.Utils.TryGetCurrencySymbolByCode(LanguageMapper.CurrentLanguage, AuthorizationManager.accountInfo.IdType, out _sSymbol);

					var state = AuthorizationManager.accountInfo.CupisState;
					// Each verification state gets its own text; some append the error code
					// through a format string.
					switch (state.State)
					{
						case Core.BL.AccountInfo.CupisStateInfo.IdentificationState.PreliminaryVerified:
							txtInfo.Text = string.Format(i.a(21268), GetString(Resource.String.txt_AccountInfo_User_NotCompleteRegistration_Preliminary), AuthorizationManager.accountInfo.CupisState.ErrorCode);
							break;
						case Core.BL.AccountInfo.CupisStateInfo.IdentificationState.PreliminaryVerifiedWithError:
							txtInfo.Text = GetString(Resource.String.txt_AccountInfo_User_NotCompleteRegistration_By_AllReasons);
							break;
						case Core.BL.AccountInfo.CupisStateInfo.IdentificationState.VerifiedByCasherButNotByCupis:
							txtInfo.Text = GetString(Resource.String.txt_AccountInfo_User_NotCompleteRegistration_By_Casher);
							break;
						case Core.BL.AccountInfo.CupisStateInfo.IdentificationState.ErrorCupis:
							txtInfo.Text = string.Format(i.a(21268), GetString(Resource.String.txt_AccountInfo_User_NotCompleteRegistration_By_Cupis), AuthorizationManager.accountInfo.CupisState.ErrorCode);
							break;
						case Core.BL.AccountInfo.CupisStateInfo.IdentificationState.NotVerified:
							txtInfo.Text = GetString(Resource.String.txt_AccountInfo_User_NotCompleteRegistration);
							break;
						case Core.BL.AccountInfo.CupisStateInfo.IdentificationState.VerifiedByCupis:
						case Core.BL.AccountInfo.CupisStateInfo.IdentificationState.DeclinedByCupis:
						case Core.BL.AccountInfo.CupisStateInfo.IdentificationState.LightVerified:
							// Verified, declined and light states show balance and current bets
							// only once the account has at least one operation; otherwise they
							// show the not-used message.
							if (AuthorizationManager.accountInfo.CupisState.OperationsCount > 0)
							{
								txtInfo.Text = string.Format(i.a(4357), GetString(Resource.String.txt_User_Balance_Header), AuthorizationManager.accountInfo.Balance.Available.ToString(i.a(4309)), _sSymbol);
								txtBetsSum.Visibility = ViewStates.Visible;
								txtBetsSum.Text = string.Format(i.a(4357), GetString(Resource.String.txt_CurrentBets_Header), AuthorizationManager.accountInfo.Balance.CurrentBets.ToString(i.a(4309)), _sSymbol);
							}
							else
								txtInfo.Text = GetString(Resource.String.txt_AccountInfo_User_NotCompleteRegistration_NotUse);
							break;
						// Any state not listed shows a fixed string and no balance.
						default:
							txtInfo.Text = i.a(5030);
							break;
					}
				}

				// Notifications appear as the first group only when at least one notification
				// exists.
				if (NotificationsManager.Notifications.Count > 0)
					menuItems.Add(MenuItemId.Notifications, new IconMenuItem(MenuItemId.Notifications, GetString(Resource.String.txt_MenuCategory_Notifications), Resource.Drawable.icon_menu_notification));

				var menuItem = new IconMenuItem(MenuItemId.AccountHistory, GetString(Resource.String.txt_MenuCategory_Account_History), Resource.Drawable.icon_list_white);
				menuItems.Add(MenuItemId.AccountHistory, menuItem);
				menuItem.subItems.Add(MenuItemId.CurrentBets, new IconMenuItem(MenuItemId.CurrentBets, GetString(Resource.String.txt_CurrentBets_Header), Resource.Drawable.dve_scores_eye));
				menuItem.subItems.Add(MenuItemId.CalculatedBets, new IconMenuItem(MenuItemId.CalculatedBets, GetString(Resource.String.txt_MenuCategory_Calculated_Bets), Resource.Drawable.baseline_done_24));
				// An account type of -1 gets only current and calculated bets; any other type also
				// gets operations, withdrawals, deposit and withdraw, six children in all.
				if (AuthorizationManager.accountInfo.IdType != -1)
				{
					menuItem.subItems.Add(MenuItemId.AccountOperations, new IconMenuItem(MenuItemId.AccountOperations, GetString(Resource.String.AccountOperations), Resource.Drawable.icon_list_white));
					menuItem.subItems.Add(MenuItemId.AccountWithdrawals, new IconMenuItem(MenuItemId.AccountWithdrawals, GetString(Resource.String.txt_MenuCategory_Account_Withdrawals), Resource.Drawable.dev_eye_off_in_text));
					menuItem.subItems.Add(MenuItemId.Deposit, new IconMenuItem(MenuItemId.Deposit, GetString(Resource.String.txt_MenuCategory_Account_Deposits), Resource.Drawable.icon_cashin_white));
					menuItem.subItems.Add(MenuItemId.Withdraw, new IconMenuItem(MenuItemId.Withdraw, GetString(Resource.String.txt_MenuCategory_Account_Withdraw), Resource.Drawable.icon_cashout_white));
				}

				// Cart and the betting and score groups follow account history in this fixed
				// order.
				menuItems.Add(MenuItemId.Cart, new IconMenuItem(MenuItemId.Cart, GetString(Resource.String.txt_MenuCategory_Cart), Resource.Drawable.dev_eye_off));

				menuItems.Add(MenuItemId.Bets, new IconMenuItem(MenuItemId.Bets, GetString(Resource.String.txt_BetsScreen_Header), Resource.Drawable.dev_scores_by_match));
				menuItems.Add(MenuItemId.Scores, new IconMenuItem(MenuItemId.Scores, GetString(Resource.String.txt_MenuCategory_Scores), Resource.Drawable.icon_scores));
				menuItems.Add(MenuItemId.LiveBets, new IconMenuItem(MenuItemId.LiveBets, GetString(Resource.String.txt_LiveBetsScreen_Header), Resource.Drawable.dev_ribbon));
				menuItems.Add(MenuItemId.LiveScores, new IconMenuItem(MenuItemId.LiveScores, GetString(Resource.String.txt_LiveScoresScreen_Header), Resource.Drawable.dev_bubbles));
			}
			else
			{
				pnlUserInfo.Visibility = ViewStates.Gone;
				btnExit.Visibility = ViewStates.Gone;
				btnAuthorize.Visibility = ViewStates.Visible;

				menuItems.Add(MenuItemId.Bets, new IconMenuItem(MenuItemId.Bets, GetString(Resource.String.txt_BetsScreen_Header), Resource.Drawable.dev_scores_by_match));
				menuItems.Add(MenuItemId.Scores, new IconMenuItem(MenuItemId.Scores, GetString(Resource.String.txt_MenuCategory_Scores), Resource.Drawable.icon_scores));
				menuItems.Add(MenuItemId.LiveBets, new IconMenuItem(MenuItemId.LiveBets, GetString(Resource.String.txt_LiveBetsScreen_Header), Resource.Drawable.dev_ribbon));
				menuItems.Add(MenuItemId.LiveScores, new IconMenuItem(MenuItemId.LiveScores, GetString(Resource.String.txt_LiveScoresScreen_Header), Resource.Drawable.dev_bubbles));
			}

			// The toto group is added for both states, between the state-specific groups and the
			// calendar.
			if (AuthorizationManager.IsTotoAvailable)
				menuItems.Add(MenuItemId.Toto, new IconMenuItem(MenuItemId.Toto, GetString(Resource.String.txt_Menu_CurrentTototalisators), Resource.Drawable.cup_icon_24dp));

			menuItems.Add(MenuItemId.LiveCalendar, new IconMenuItem(MenuItemId.LiveCalendar, GetString(Resource.String.txt_LiveEventsCalendarScreen_Header), Resource.Drawable.icon_calendar));
			menuItems.Add(MenuItemId.Helpdesk, new IconMenuItem(MenuItemId.Helpdesk, GetString(Resource.String.txt_HelpdeskScreen_Header), Resource.Drawable.icon_helpdesk));

			//Sliding menu
			TextView tvVersion = _viewMenu.FindViewById<TextView>(Resource.Id.txt_AppVersion);
			// The version label is formatted with the app name, version name and version code; its
			// managed wrapper is disposed afterwards and looked up again on the next rebuild.
			try
			{
				using (var pInfo = PackageManager.GetPackageInfo(PackageName, 0))
					tvVersion.Text = string.Format(i.a(6844), GetString(Resource.String.txt_AppName), pInfo.VersionName, pInfo.VersionCode);
			} 
			finally
			{
				// This runs even if reading the package info throws, and the exception then leaves
				// this method before the remaining groups are added.
				if (tvVersion != null)
					tvVersion.Dispose();
			}

			// These four groups always close the menu, with exit last.
			menuItems.Add(MenuItemId.Casses, new IconMenuItem(MenuItemId.Casses, GetString(Resource.String.txt_MenuCategory_Casses_List), Resource.Drawable.icon_location));
			menuItems.Add(MenuItemId.Rules, new IconMenuItem(MenuItemId.Rules, GetString(Resource.String.txt_MenuCategory_Rules), Resource.Drawable.icon_rules_with_star_white));
			menuItems.Add(MenuItemId.About, new IconMenuItem(MenuItemId.About, GetString(Resource.String.txt_AboutScreen_Header), Resource.Drawable.icon_about));
			menuItems.Add(MenuItemId.ApplicationExit, new IconMenuItem(MenuItemId.ApplicationExit, GetString(Resource.String.txt_MenuAction_AppExit), Resource.Drawable.icon_exit));

			//Expand the sliding menu
			panelAdapter.NotifyDataSetChanged();

			// Walks every group by position and expands those with no children; groups that have
			// children stay collapsed until tapped.
			int _iFirstGroup = 0;
			while (_iFirstGroup < panelAdapter.GroupCount)
			{
				KeyValuePair<MenuItemId, IconMenuItem> _menuItem = menuItems.ElementAt(_iFirstGroup);

				// Group positions match the dictionary positions here because the adapter was just
				// notified of the rebuilt dictionary.
				if (_menuItem.Value.subItems.Count < 1)
					drawerList.ExpandGroup(_iFirstGroup);

				_iFirstGroup++;
			}

			// The previous animators repeat forever, so they are cancelled before new ones start;
			// otherwise each rebuild would add another running animator.
			if (Build.VERSION.SdkInt >= BuildVersionCodes.Honeycomb)
			{
				if (imgSlidingRightAnimator != null)
					imgSlidingRightAnimator.Cancel();
				if (imgSlidingLeftAnimator != null)
					imgSlidingLeftAnimator.Cancel();

				// Pulses the property named by i.a(4257) between 1 and 0.75, reversing each
				// second.
				var _imgSlidingRightAnimator = ObjectAnimator.OfFloat(imgSlidingRight, i.a(4257), new float[] { 1f, 0.75f });
				_imgSlidingRightAnimator.SetDuration(1000);
				_imgSlidingRightAnimator.RepeatCount = ValueAnimator.Infinite;
				_imgSlidingRightAnimator.RepeatMode = ValueAnimatorRepeatMode.Reverse;
				_imgSlidingRightAnimator.Start();
				imgSlidingRightAnimator = _imgSlidingRightAnimator;

				// The warning image animates the same property from 1 to 0.25 and jumps back each
				// second.
				var _imgSlidingLeftAnimator = ObjectAnimator.OfFloat(imgSlidingLeft, i.a(4257), new float[] { 1f, 0.25f });
				_imgSlidingLeftAnimator.SetDuration(1000);
				_imgSlidingLeftAnimator.RepeatCount = ValueAnimator.Infinite;
				_imgSlidingLeftAnimator.RepeatMode = ValueAnimatorRepeatMode.Restart;
				_imgSlidingLeftAnimator.Start();
				imgSlidingLeftAnimator = _imgSlidingLeftAnimator;
			}

			// On the authorization screen the login panel is hidden even for logged-out users,
			// since the user is already there.
			if (this is AuthorizationScreen)
				_viewMenu.FindViewById(Resource.Id.pnlMenuAuthorize).Visibility = ViewStates.Gone;

			// Runs last so the warning check sees the icon and account state set above.
			ShowPaypassWarningIfNeeded();
		}

		/// <summary>
		/// Held so the next rebuild and OnDestroy can cancel these endlessly repeating animators.
		/// </summary>
		private ObjectAnimator imgSlidingRightAnimator;
		private ObjectAnimator imgSlidingLeftAnimator;

		/// <summary>
		/// Stops both infinite animators before the activity is torn down so they do not keep
		/// running against its views.
		/// </summary>
		protected override void OnDestroy()
		{
			if (imgSlidingRightAnimator != null)
				imgSlidingRightAnimator.Cancel();
			if (imgSlidingLeftAnimator != null)
				imgSlidingLeftAnimator.Cancel();
			base.OnDestroy();
		}

		/// <summary>
		/// Syncing after creation aligns the toggle icon with the drawer's restored open or closed
		/// state.
		/// </summary>
		protected override void OnPostCreate(Bundle savedInstanceState)
		{
			base.OnPostCreate(savedInstanceState);
			if (drawerToggle != null)
				drawerToggle.SyncState();
		}

		/// <summary>
		/// While the drawer is open, the title shows the app name and does not react to taps,
		/// settings is shown and help, home and exit are hidden; the expanded container fades out
		/// only when the logo is hidden.
		/// </summary>
		protected virtual void OnDrawerOpened(object sender, ActionBarDrawerEventArgs e)
		{
      //Disable title menu
      if (toolbar_title != null)
      {
        toolbar_title.SetText(Resource.String.app_name);
        // The title click handler is removed here and added back in OnDrawerClosed, so it stays
        // attached once as long as open and close alternate.
        toolbar_title.Click -= OnClickableTitleClicked;
      }

      //Hide options menu
      if (settingsMenuItem != null)
      {
        // Settings is made visible while the drawer is open, the reverse of OnDrawerClosed.
        settingsMenuItem.SetVisible(true);
      }

      if (helpMenuItem != null)
      {
        helpMenuItem.SetVisible(false);
      }

      if (homeScreenMenuItem != null)
      {
        homeScreenMenuItem.SetVisible(false);
      }

      if (appExitMenuItem != null)
      {
        appExitMenuItem.SetVisible(false);
      }

      //Expanded sliding panel animation
      var vExpandedSlidingContainer = FindViewById<View>(Resource.Id.pnlContainerExpandedSliding);
      // toolbar_logo is assumed to exist here; the container is faded over 250 ms on Honeycomb or
      // later and made invisible on older versions.
      if (vExpandedSlidingContainer != null && toolbar_logo.Visibility == ViewStates.Gone)
      {
        if (Build.VERSION.SdkInt >= BuildVersionCodes.Honeycomb)
        {
          vExpandedSlidingContainer.Animate().Alpha(0).SetDuration(250).Start();
        }
				else
        {
          vExpandedSlidingContainer.Visibility = ViewStates.Invisible;
        }
      }
    }

		/// <summary>
		/// Reverses OnDrawerOpened: restores the stored title and its click handler, hides settings
		/// and help, shows home and exit, and fades the container back in.
		/// </summary>
		protected virtual void OnDrawerClosed(object sender, ActionBarDrawerEventArgs e)
		{
      //Enable title menu
      if (toolbar_title != null)
      {
        toolbar_title.Text = titleValue;
        // Adding the handler back is the counterpart of the removal in OnDrawerOpened.
        toolbar_title.Click += OnClickableTitleClicked;
      }

      //Restore options menu
      if (settingsMenuItem != null)
      {
        settingsMenuItem.SetVisible(false);
      }

      if (helpMenuItem != null)
      {
        helpMenuItem.SetVisible(false);
      }

      if (homeScreenMenuItem != null)
      {
        homeScreenMenuItem.SetVisible(true);
      }

      if (appExitMenuItem != null)
      {
        appExitMenuItem.SetVisible(true);
      }

      //Expanded sliding panel animation
      var vExpandedSlidingContainer = FindViewById<View>(Resource.Id.pnlContainerExpandedSliding);
      // Same logo condition as when opening, so the container is shown again only when it was
      // hidden.
      if (vExpandedSlidingContainer != null && toolbar_logo.Visibility == ViewStates.Gone)
      {
        if (Build.VERSION.SdkInt >= BuildVersionCodes.Honeycomb)
        {
          vExpandedSlidingContainer.Animate().Alpha(1).SetDuration(250).Start();
        }
				else
        {
          vExpandedSlidingContainer.Visibility = ViewStates.Visible;
        }
      }
    }
		//End sliding menu methods

		// Wrapper for OnCreateOptionsMenu
		public override bool OnCreateOptionsMenu(IMenu menu)
		{
			// Caches the toolbar items that the drawer handlers toggle; settings and help start
			// hidden, and home and exit keep their menu-defined visibility.
			settingsMenuItem = menu.FindItem(Resource.Id.action_preferences);

			if (settingsMenuItem != null)
			{
				// Settings stays hidden until the drawer opens.
				settingsMenuItem.SetVisible(false);
			}

			helpMenuItem = menu.FindItem(Resource.Id.action_help);
			if (helpMenuItem != null)
			{
				helpMenuItem.SetVisible(false);
			}

			// May be null when the inflated menu lacks these ids; the drawer handlers check for
			// null.
			homeScreenMenuItem = menu.FindItem(Resource.Id.action_goto2main);
			appExitMenuItem = menu.FindItem(Resource.Id.action_exit);

			return base.OnCreateOptionsMenu(menu);
		}

		/// <summary>
		/// Adds the back transition after the base handling finishes or moves back from this
		/// activity.
		/// </summary>
		public override void OnBackPressed()
		{
			base.OnBackPressed ();
			this.OverridePendingTransition (Resource.Animation.anim_bcscreen_back_show, Resource.Animation.anim_bcscreen_back_hide);
		}

		/// <summary>
		/// Logs out, resets two local settings, closes any helpdesk dialog, then returns to
		/// MainScreen with the exit action.
		/// </summary>
		protected void ApplicationExit()
		{
			AuthorizationManager.Logout();
			// The two settings are reset to false and 0 in one commit.
			SettingsManager.localSettings.PutValue(i.a(8121), false).PutValue(i.a(8107), 0).Commit();
			
			// The helpdesk close task is started but not awaited, so the exit does not wait for
			// it.
			if (HelpdeskManager.IsAuthorized())
				HelpdeskManager.CloseDialogTaskAsync(CancellationToken.None, LanguageMapper.CurrentLanguage);

			// ClearTop removes the activities above an existing MainScreen in the task.
			var intent = new Intent(this, typeof(MainScreen)).AddFlags(ActivityFlags.ClearTop);
			intent.SetAction(i.a(4845));
			StartActivity(intent);
		}

		/// <summary>
		/// Asks for confirmation; yes calls ApplicationExit through OnConfirmExit and cancel does
		/// nothing.
		/// </summary>
		protected void ConfirmApplicationExit()
		{
			using (AlertDialog.Builder builder = new AlertDialog.Builder(this))
			{
				builder.SetTitle(GetString(Resource.String.price_input_title))
					.SetCancelable(true)
					.SetPositiveButton(GetString(Resource.String.btn_yes), OnConfirmExit)
					.SetNegativeButton(GetString(Resource.String.txt_Cancel), delegate { });
				// Stored so OnStop can dismiss it.
				confirmExitDialog = builder.Create();
				confirmExitDialog.Show();
			}
    }

    /// <summary>
    /// Handles a group tap: a group with no children opens its screen straight away (child position
    /// 0), and a group with children expands or collapses.
    /// </summary>
    protected void SelectItem(int groupPosition, long itemId)
    {
      KeyValuePair<MenuItemId, IconMenuItem> _menuItemPair = menuItems.ElementAt(groupPosition);

      // Leaf groups are found by their empty subItems, matching the groups AdjustSlidingMenuItems
      // expands.
      if (_menuItemPair.Value.subItems.Count < 1)
      {
        SelectItem(groupPosition, 0, itemId);
      }
      else
      {
        // Toggling by hand keeps a tap on a group with children from opening any screen.
        if (drawerList.IsGroupExpanded(groupPosition))
        {
          drawerList.CollapseGroup(groupPosition);
        }
        else
        {
          drawerList.ExpandGroup(groupPosition);
        }
      }
    }

    /// <summary>
    /// Finds the id among groups first, then among each group's children, and selects the first
    /// match; an id that matches nothing changes nothing.
    /// </summary>
    protected void HighlightItem(MenuItemId itemId)
		{
      KeyValuePair<MenuItemId, IconMenuItem> _menuItemPair;

      bool _bMatch = false;

      // Inside this method the local i hides the string helper type i, so i.a cannot be called
      // here without qualifying it.
      int i = 0;
      while (i < menuItems.Count)
      {
        _menuItemPair = menuItems.ElementAt(i);

        if (_menuItemPair.Value.Id == itemId)
        {
          drawerList.SetSelectedGroup(i);
          break;
        }
        else
        {
          // Children are searched only when the group itself does not match.
          int k = 0;
          while (k < _menuItemPair.Value.subItems.Count)
          {
            IconMenuItem _subMenuItem = _menuItemPair.Value.subItems.ElementAt(k).Value;
            if (_subMenuItem.Id == itemId)
						{
              drawerList.SetSelectedChild(i, k, true);
              _bMatch = true;
              break;
            }

            k++;
          }

          // The flag stops the outer loop once a child matched, since the inner break leaves only
          // the inner loop.
          if (_bMatch)
          {
            break;
          }
        }

        i++;
      }
    }

    /// <summary>
    /// Closes the drawer and opens the screen for the tapped item; the id comes from the list's
    /// click events and is cast straight to MenuItemId, so the adapter's ids must be the enum
    /// values.
    /// </summary>
    protected void SelectItem(int groupPosition, int childPosition, long itemId)
		{
      // The child position is passed as the list's checked position.
      drawerList.SetItemChecked(childPosition, true);

      // The drawer is closed before the new screen starts.
      drawer.CloseDrawer(_viewMenu);
      
      //Enum(int)id
      MenuItemId _id = (MenuItemId)itemId;

			// Most screens are started with ReorderToFront and ClearTop so an existing instance is
			// reused; About and Rules open the shared web screen with three extras instead.
			switch (_id)
			{
				case MenuItemId.Notifications:
					StartActivity(new Intent(this, typeof(Notifications)).AddFlags(ActivityFlags.ReorderToFront).AddFlags(ActivityFlags.ClearTop));
					break;
				case MenuItemId.AccountWithdrawals:
					StartActivity(new Intent(this, typeof(AccountWithdrawals)).AddFlags(ActivityFlags.ReorderToFront).AddFlags(ActivityFlags.ClearTop));
					break;
				case MenuItemId.AccountOperations:
					StartActivity(new Intent(this, typeof(AccountOperations)).AddFlags(ActivityFlags.ReorderToFront).AddFlags(ActivityFlags.ClearTop));
					break;
				case MenuItemId.Cart:
					StartActivity(new Intent(this, typeof(CartEditCheckout)).AddFlags(ActivityFlags.ReorderToFront).AddFlags(ActivityFlags.ClearTop));
					break;
				case MenuItemId.Deposit:
					StartActivity(new Intent(this, typeof(DepositSystemSelect)).AddFlags(ActivityFlags.ReorderToFront).AddFlags(ActivityFlags.ClearTop));
					break;
				case MenuItemId.Withdraw:
					StartActivity(new Intent(this, typeof(WithdrawSystemSelect)).AddFlags(ActivityFlags.ReorderToFront).AddFlags(ActivityFlags.ClearTop));
					break;
				case MenuItemId.CurrentBets:
					StartActivity(new Intent(this, typeof(CurrentBets)).AddFlags(ActivityFlags.ReorderToFront).AddFlags(ActivityFlags.ClearTop));
					break;
				case MenuItemId.CalculatedBets:
					StartActivity(new Intent(this, typeof(CalcualtedBets)).AddFlags(ActivityFlags.ReorderToFront).AddFlags(ActivityFlags.ClearTop));
					break;
				case MenuItemId.AccountInfo:
					StartActivity(new Intent(this, typeof(AccountInfo)).AddFlags(ActivityFlags.ReorderToFront).AddFlags(ActivityFlags.ClearTop));
					break;
				case MenuItemId.Toto:
					StartActivity(new Intent(this, typeof(CurrentTotoSelect)).AddFlags(ActivityFlags.ReorderToFront).AddFlags(ActivityFlags.ClearTop));
					break;
				case MenuItemId.Helpdesk:
					StartActivity(new Intent(this, typeof(HelpdeskScreen)).AddFlags(ActivityFlags.ReorderToFront).AddFlags(ActivityFlags.ClearTop));
					break;
				case MenuItemId.Bets:
					StartActivity(new Intent(this, typeof(BetsSportTypesScreen)).AddFlags(ActivityFlags.ReorderToFront).AddFlags(ActivityFlags.ClearTop));
					break;
				case MenuItemId.Scores:
					StartActivity(new Intent(this, typeof(ScoresScreen)).AddFlags(ActivityFlags.ReorderToFront).AddFlags(ActivityFlags.ClearTop));
					break;
				case MenuItemId.LiveBets:
					StartActivity(new Intent(this, typeof(LiveBetsSportTypesScreen)).AddFlags(ActivityFlags.ReorderToFront).AddFlags(ActivityFlags.ClearTop));
					break;
				case MenuItemId.LiveScores:
					StartActivity(new Intent(this, typeof(LiveScoresScreen)).AddFlags(ActivityFlags.ReorderToFront).AddFlags(ActivityFlags.ClearTop));
					break;
				case MenuItemId.LiveCalendar:
					StartActivity(new Intent(this, typeof(LiveEventsCalendarScreen)).AddFlags(ActivityFlags.ReorderToFront).AddFlags(ActivityFlags.ClearTop));
					break;
				case MenuItemId.About:
					// About and Rules use the same screen and extra keys, and differ only in the
					// values and the title.
					var aboutIntent = new Intent(this, typeof(CommonWebScreen));
					aboutIntent.PutExtra(i.a(7376), i.a(6817));
					aboutIntent.PutExtra(i.a(7412), i.a(6814));
					aboutIntent.PutExtra(i.a(7422), GetString(Resource.String.txt_AboutScreen_Header));
					this.StartActivity(aboutIntent);
					this.OverridePendingTransition(Resource.Animation.anim_bcscreen_show, Resource.Animation.anim_bcscreen_hide);
					break;
				case MenuItemId.Casses:
					StartActivity(new Intent(this, typeof(CashboxesActivity)).AddFlags(ActivityFlags.ReorderToFront).AddFlags(ActivityFlags.ClearTop));
					break;
				case MenuItemId.Rules:
					var rulesIntent = new Intent(this, typeof(CommonWebScreen));
					rulesIntent.PutExtra(i.a(7376), i.a(7364));
					rulesIntent.PutExtra(i.a(7412), i.a(7398));
					rulesIntent.PutExtra(i.a(7422), GetString(Resource.String.txt_RulesScreen_Header));
					this.StartActivity(rulesIntent);
					this.OverridePendingTransition(Resource.Animation.anim_bcscreen_show, Resource.Animation.anim_bcscreen_hide);
					break;
				// Exit returns early, so it gets no transition; it only shows the confirmation
				// dialog.
				case MenuItemId.ApplicationExit:
					ConfirmApplicationExit();
					return;
				default:
					break;
			}

			// Every case that breaks out of the switch, including ids not listed, ends with the
			// forward transition.
			this.OverridePendingTransition (Resource.Animation.anim_bcscreen_show, Resource.Animation.anim_bcscreen_hide);
		}
    
		private void OnConfirmExit(object sender, DialogClickEventArgs e)
		{
			ApplicationExit();
		}

		/// <summary>
		/// Hides any empty-data hint first so the loading overlay and the hint are not shown
		/// together.
		/// </summary>
		public void ShowLoading()
		{
			// The hint is cleared before the overlay appears; ShowHint can show it again after
			// loading.
			HideHint();

			if (progressFrame != null)
				progressFrame.Visibility = ViewStates.Visible;
		}

		public void HideLoading()
		{
			if (progressFrame != null)
				progressFrame.Visibility = ViewStates.Gone;
		}

		public void ShowHint(int messageId)
    { 
			ShowHint(GetString(messageId));
    }

    /// <summary>
    /// Shows a message in the content's empty-data view; does nothing when the current layout has
    /// no such view.
    /// </summary>
    public void ShowHint(string message)
    {
      // Looked up inside the content frame only, not the drawer.
      TextView txtEmptyData = _viewContent.FindViewById<TextView>(Resource.Id.txtEmptyData);
      if (txtEmptyData != null)
      {
        txtEmptyData.Text = message;
        txtEmptyData.Visibility = ViewStates.Visible;
      }
    }

    public void HideHint()
    {
      TextView txtEmptyData = _viewContent.FindViewById<TextView>(Resource.Id.txtEmptyData);
      if (txtEmptyData != null)
      {
        txtEmptyData.Text = string.Empty;
        txtEmptyData.Visibility = ViewStates.Gone;
      }
    }

    protected void AdjustGroupIndicatorPosition(ExpandableListView lv)
    {
    }

    protected void AdjustSlidingMenuIndicatorPosition(ExpandableListView lv)
    {
    }

    /// <summary>
    /// Looks up a dimension resource by name and returns its pixel size, or 0 when no such resource
    /// exists (GetIdentifier returns 0 for a missing name).
    /// </summary>
    public int GetStatusBarHeight()
    { 
      int result = 0;
      // The name, type and package are passed as separate strings to GetIdentifier.
      int resourceId = Resources.GetIdentifier(i.a(6804), i.a(6790), i.a(6780));
      
      if (resourceId > 0)
      {
        result = Resources.GetDimensionPixelSize(resourceId);
      }
      
      return result;
    }

    /// <summary>
    /// Returns 0 below Honeycomb MR2 and on devices that report a permanent menu key; otherwise the
    /// pixel size of a dimension resource looked up by name, or 0 if that lookup finds nothing.
    /// </summary>
    public int GetNavigationBarHeight()
    {
      int result = 0;
      // HasPermanentMenuKey is read only on API 13 and above.
      if (Build.VERSION.SdkInt >= BuildVersionCodes.HoneycombMr2)
      {
        bool hasMenuKey = ViewConfiguration.Get(this.ApplicationContext).HasPermanentMenuKey;

        if (!hasMenuKey)
        {
          int resourceId = Resources.GetIdentifier(i.a(6772), i.a(6790), i.a(6780));

          if (resourceId > 0)
          {
            result = Resources.GetDimensionPixelSize(resourceId);
          }
        }
      }
      
      return result;
    }

		/// <summary>
		/// Turns a local broadcast into the VersionCheckCompleted event with the result value and
		/// the completed flag.
		/// </summary>
		protected class VersionCheckReceiver : BroadcastReceiver
		{
			public delegate void VersionCheckCompletedEventHandler(UpdateManager.UpdateAvailabilityEnum check_result, bool check_completed);

			/// <summary>
			/// Starting with an empty delegate means raising the event never hits a null handler
			/// list, even before anyone subscribes.
			/// </summary>
			public event VersionCheckCompletedEventHandler VersionCheckCompleted = delegate { };

			public override void OnReceive(Context context, Intent intent)
			{
				try
				{
					// A missing result extra reads as 0 and a missing completed flag as false,
					// which the handler treats as an incomplete check; any exception is swallowed.
					var check_result = (UpdateManager.UpdateAvailabilityEnum)intent.GetIntExtra(i.a(27337), 0);
					bool check_completed = intent.GetBooleanExtra(i.a(27316), false);

					VersionCheckCompleted(check_result, check_completed);
				}
				catch (Exception) { }
			}
		}

		/// <summary>
		/// Raises PaypassWarning for every broadcast it receives; the intent's contents are not
		/// read.
		/// </summary>
		protected class PaypassWarningReceiver : BroadcastReceiver
		{
			public delegate void PaypassWarningEventHandler();

			/// <summary>
			/// The empty default delegate makes raising the event safe with no subscribers;
			/// exceptions from handlers are swallowed in OnReceive.
			/// </summary>
			public event PaypassWarningEventHandler PaypassWarning = delegate { };

			public override void OnReceive(Context context, Intent intent)
			{
				try
				{
					PaypassWarning();
				}
				catch (Exception) { }
			}
		}
  }
}
