/*
 * The app's launcher activity. It builds the main menu tiles and toolbar shortcuts, each of which
 * opens another screen, and keeps the event, cart, notification and Toto items in step with the
 * authorization, cart and notification managers. It also runs the update flow:
 * PeriodicTasksService does the checking and downloading, and this screen reacts to its broadcasts
 * through a PeriodicTasksServiceReceiver that is registered in OnResume and unregistered in
 * OnPause. On resume it also catches up with the current UpdateManager downloader state, showing
 * the progress dialog, the update prompt or the package installer. Three flags (showUpdateDialog,
 * IsMajorUpdate, userDeclinedMinorUpdate) steer which prompt appears and survive activity
 * recreation through the saved-state bundle.
 */
using System;
using System.Runtime.CompilerServices;
using System.Linq;
using Android.Animation;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using Core;
using Android.Util;
using Android.Net;
using Core.BL;
using GUIAndroidService;
using Core.BL.Managers;
using Android.Support.V4.Widget;
using Android.Support.V7.App;
using Android.Support.Design.Widget;
using Android.Support.V7.Widget.Helper;
using Android.Content.PM;
using Android.Gms.Common;
using Android.Support.V4.Content;
using Android.OS.Storage;
using GUIAndroid.Adapters;
using Java.IO;
using Android.Support.V7.Widget;
using Core.BL.HybridCart;
using static Core.BL.Managers.UpdateManager;
using Android.Support.V7.App;
using AlertDialog = Android.Support.V7.App.AlertDialog;

namespace GUIAndroid.Screens
{
    /// <summary>
    /// Orientation, screen-size and keyboard changes are declared as handled, so they do not
    /// recreate the activity. OnSaveInstanceState and the bundle branch of OnCreate therefore
    /// matter only when the system itself recreates the activity.
    /// </summary>
    [Activity(Label = "@string/app_name", MainLauncher = true,
        ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize | Android.Content.PM.ConfigChanges.KeyboardHidden)]
    public class MainScreen : SlidingMenuActivity
    {
        /// <summary>
        /// Kept so OnPause can dismiss the prompt about the old package. Its DismissEvent handler
        /// sets the field back to null.
        /// </summary>
        protected AlertDialog oldVersionDialog;
        /// <summary>
        /// SharedPreferences key. Once it holds true, RemoveOldPackageIfNeeded never shows the
        /// old-package prompt again.
        /// </summary>
        const string ASK_OLD_VERSION_REMOVE = "ASK_OLD_VERSION_REMOVE";


        #region Прогрессбар скачивания обновления 
        /// <summary>
        /// Request code passed to the Play Services error dialog. OnActivityResult swallows results
        /// that carry this code instead of forwarding them to the base class.
        /// </summary>
        const int PLAY_SERVICES_RESOLUTION_REQUEST = 1972;

        #region Константы для кейсов для интента
        /// <summary>
        /// When OnCreate receives this action, it tells PeriodicTasksService to exit and finishes
        /// before any layout is built.
        /// </summary>
        public const string ACTION_EXIT = "EXIT";
        public const string ACTION_PAYPASS_WARNING = "PAYPASS_WARNING";
        /// <summary>
        /// The EXTRA_ keys below serve both as intent extras on a fresh start and as bundle keys in
        /// OnSaveInstanceState and OnCreate.
        /// </summary>
        public const string EXTRA_IS_MAJOR_UPDATE = "IS_MAJOR_UPDATE";
        public const string EXTRA_SHOW_DIALOG = "SHOW_DIALOG";
        public const string EXTRA_IS_USER_DECLINED_MINOR_UPDATE = "USER_DECLINED_MINOR";
        public const string EXTRA_MESSAGE = "MESSAGE";
        public const string ACTION_UPDATE_APP = "com.beltetra.intent.action.UPDATE_APP";
        #endregion

        /// <summary>
        /// Request code for the storage permission request made by AskWritePermissionsAndUpdate and
        /// matched in OnRequestPermissionsResult.
        /// </summary>
        public const int REQ_UPDATE_SAVE = 1973;
        /// <summary>
        /// Comes from the intent on a fresh start, where it defaults to true, or from the bundle on
        /// recreation. OnCancelUpdateClicked clears it and OnUpdatesChecked sets it. While it is
        /// false, an idle downloader in OnResume starts the download without asking.
        /// </summary>
        bool IsMajorUpdate { get; set; }

        /// <summary>
        /// Set only by the update menu item, so that a "no updates available" snackbar appears only
        /// after a manual check. ShowUpdateDialog clears it again.
        /// </summary>
        bool isUpdateButtonClicked;

        /// <summary>
        /// Set by "Later" on a minor-update prompt. While it is true, ShowUpdateDialog returns
        /// early for minor updates. A manual check from the menu clears it.
        /// </summary>
        bool userDeclinedMinorUpdate;

        /// <summary>
        /// Both counters are hidden in OnCreate and faded in by AdjustItemsCounter the first time
        /// it is called.
        /// </summary>
        TextView tvLiveLinesCount;
        TextView tvEventCount;
        /// <summary>
        /// Despite its name, this is the notifications toolbar item with a custom action view. It
        /// is null until OnCreateOptionsMenu runs.
        /// </summary>
        IMenuItem menuItemThemes;
        /// <summary>
        /// Hidden while the drawer is open and shown again when the drawer closes.
        /// </summary>
        IMenuItem updateMenuItem;
        /// <summary>
        /// Created lazily by ShowUpdateProgress. It is reset to null on dismiss, so the next
        /// progress event builds a fresh dialog.
        /// </summary>
        ProgressDialog progDialog;
        /// <summary>
        /// Created in OnCreate. It forwards service broadcasts to OnUpdaterStateChanged and
        /// OnDownloadProgressChanged, and is registered only between OnResume and OnPause.
        /// </summary>
        PeriodicTasksServiceReceiver updateReceiver;
        #endregion

        #region Константы для HockeyApp
        public const string HOCKEYAPP_APPID = "HOCKEYAPP_APP_ID_PLACEHOLDER";
        /// <summary>
        /// True when the pending update is mandatory. When a download fails or is canceled, this
        /// flag makes the mandatory prompt reappear.
        /// </summary>
        bool showUpdateDialog;
        #endregion

        #region Видимость счетчика линии/лайва
        /// <summary>
        /// The counter text is refreshed on every call. The 500 ms alpha fade from 0 to 1 runs only
        /// when a counter is not yet visible, so only the first call after OnCreate hid them
        /// animates.
        /// </summary>
        protected void AdjustItemsCounter(int lineEventsCount, int liveEventsCount)
        {
            //Видимость линий\лайвов
            if (tvEventCount != null)
            {
                tvEventCount.Text = lineEventsCount.ToString();
                if (tvEventCount.Visibility != ViewStates.Visible)
                {
                    if (Build.VERSION.SdkInt >= BuildVersionCodes.Honeycomb)
                    {
                        if (Build.VERSION.SdkInt >= BuildVersionCodes.Honeycomb)
                        {
                            var fadeAnim = ObjectAnimator.OfFloat(tvEventCount, "alpha", 0, 1);
                            fadeAnim.SetDuration(500);
                            fadeAnim.Start();
                        }
                    }

                    tvEventCount.Visibility = ViewStates.Visible;
                }
            }

            if (tvLiveLinesCount != null)
            {
                tvLiveLinesCount.Text = liveEventsCount.ToString();
                if (tvLiveLinesCount.Visibility != ViewStates.Visible)
                {
                    if (Build.VERSION.SdkInt >= BuildVersionCodes.Honeycomb)
                    {
                        if (Build.VERSION.SdkInt >= BuildVersionCodes.Honeycomb)
                        {
                            var fadeAnim = ObjectAnimator.OfFloat(tvLiveLinesCount, "alpha", 0, 1);
                            fadeAnim.SetDuration(500);
                            fadeAnim.Start();
                        }
                    }

                    tvLiveLinesCount.Visibility = ViewStates.Visible;
                }
            }
        }
        #endregion

        #region Обработка изменений состояния апдейтера

        /// <summary>
        /// Maps downloader states to UI actions. Any state not listed, such as Idle, is ignored.
        /// For Downloading, the numbers are read from UpdateManager rather than from the message.
        /// </summary>
        protected void OnUpdaterStateChanged(UpdateDownloader.StateEnum state, string Message)
        {
            switch (state)
            {
                case UpdateDownloader.StateEnum.Downloading:
                    var progress = UpdateManager.DownloaderProgress;
                    OnDownloadProgressChanged(progress.Item1, progress.Item2);
                    break;

                // The server message, if not blank, is appended after a colon. For a mandatory
                // update the prompt is reopened, so the user can only retry or exit.
                case UpdateDownloader.StateEnum.DownloadError:
                    HideUpdateProgress();

                    if (!string.IsNullOrWhiteSpace(Message))
                        Snackbar.Make(_viewContent, GetString(Resource.String.error_cannot_download_file) + ":" + Message, Snackbar.LengthLong).Show();
                    else
                        Snackbar.Make(_viewContent, GetString(Resource.String.error_cannot_download_file), Snackbar.LengthLong).Show();

                    if (showUpdateDialog)
                        ShowUpdateDialog(UpdateAvailabilityEnum.Major);
                    break;

                case UpdateDownloader.StateEnum.DownloadCanceled:
                    HideUpdateProgress();

                    Snackbar.Make(_viewContent, GetString(Resource.String.update_download_canceled), Snackbar.LengthLong).Show();

                    if (showUpdateDialog)
                        ShowUpdateDialog(UpdateAvailabilityEnum.Major);
                    break;

                // The progress dialog is closed before control passes to the system installer.
                case UpdateDownloader.StateEnum.DownloadCompleted:
                    HideUpdateProgress();
                    InstallUpdate();
                    break;
            }
        }

        /// <summary>
        /// Wraps the downloaded file in a FileProvider content URI, using the authority package
        /// name + ".provider", which has to match the provider declared by the app. It then opens
        /// it with the APK MIME type and grants the installer read access. The downloader state is
        /// reset first, so a later OnResume does not see DownloadCompleted again and relaunch the
        /// installer.
        /// </summary>
        protected void InstallUpdate()
        {
            var fileName = PeriodicTasksService.GetUpdateFilename();

            var uri = FileProvider.GetUriForFile(this, ApplicationContext.PackageName + ".provider", new Java.IO.File(fileName));

            Intent promptInstall = new Intent(Intent.ActionView);
            promptInstall.SetDataAndType(uri, "application/vnd.android.package-archive");
            promptInstall.SetFlags(ActivityFlags.NewTask | ActivityFlags.GrantReadUriPermission | ActivityFlags.GrantWriteUriPermission);

            UpdateManager.ResetDownloaderState();
            this.StartActivity(promptInstall);
        }
        #endregion

        #region Обработка прогресса
        /// <summary>
        /// Dismissing fires the DismissEvent handler, which clears progDialog.
        /// </summary>
        private void HideUpdateProgress()
        {
            if (progDialog != null)
                progDialog.Dismiss();
        }

        /// <summary>
        /// Idempotent: the dialog is built and shown only when none exists, so repeated progress
        /// events just update it. It cannot be canceled by back or an outside tap, so the Stop
        /// button is the only way out. A null number format hides the "x/y" text. Max starts at 100
        /// and is replaced by the size in KB on the first progress update.
        /// </summary>
        private void ShowUpdateProgress()
        {
            if (progDialog == null)
            {
                progDialog = new ProgressDialog(this);
                if (Build.VERSION.SdkInt >= BuildVersionCodes.Honeycomb)
                    progDialog.SetProgressNumberFormat(null);

                progDialog.SetProgressStyle(ProgressDialogStyle.Horizontal);
                progDialog.Max = 100;
                progDialog.SetCancelable(false);
                // Clearing the field on dismiss lets ShowUpdateProgress create a new dialog after
                // HideUpdateProgress or OnStop.
                progDialog.DismissEvent += (a, e) => progDialog = null;
                progDialog.Progress = 0;
                progDialog.SetMessage(GetString(Resource.String.update_downloading));
                progDialog.SetButton(GetString(Resource.String.common_stop), (a, e) => OnCancelUpdateClicked(a, e));

                if (!progDialog.IsShowing)
                    progDialog.Show();
            }
        }

        /// <summary>
        /// Asks the service to cancel the download. The UI reacts when the service broadcasts
        /// DownloadCanceled. Setting IsMajorUpdate to false means that a later OnResume with an
        /// idle downloader goes straight to AskWritePermissionsAndUpdate.
        /// </summary>
        private void OnCancelUpdateClicked(object sender, DialogClickEventArgs e)
        {
            var intent = new Intent(this, typeof(PeriodicTasksService));

            intent.SetAction(PeriodicTasksService.ACTION_CANCEL_NEW_VERSION_DOWNLOAD);

            StartService(intent);

            IsMajorUpdate = false;
        }

        /// <summary>
        /// Converts bytes to KB before setting the bar, and keeps Max at least 1. Example: a total
        /// of 5,242,880 bytes with 1,048,576 done gives Max 5120 and Progress 1024, which is 20%. A
        /// total of 500 bytes gives 0, which is raised to Max 1.
        /// </summary>
        protected void OnDownloadProgressChanged(long total, long completed)
        {
            ShowUpdateProgress();
            progDialog.Max = Java.Lang.Math.Max((int)(total / 1024), 1);
            progDialog.Progress = (int)(completed / 1024);
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            //Регистрируем Critash
            HockeyApp.Android.CrashManager.Register(this, HOCKEYAPP_APPID, new BcCrashManagerListener());

            // The receiver's handlers are wired here, once per activity instance. Registration
            // itself happens in OnResume.
            updateReceiver = new PeriodicTasksServiceReceiver();
            updateReceiver.StateChanged += OnUpdaterStateChanged;
            updateReceiver.DownloadProgressChanged += OnDownloadProgressChanged;

            // Exit request: the service gets ACTION_EXIT and the activity finishes at once. The
            // return skips all view setup that follows.
            if (Intent.Action == ACTION_EXIT)
            {
                var intent = new Intent(ApplicationContext, typeof(PeriodicTasksService));

                intent.SetAction(PeriodicTasksService.ACTION_EXIT);

                StartService(intent);

                Finish();
                return;
            }

            SetSupportProgressBarVisibility(false);

            SetSlidingMenuView(Resource.Layout.slidingmenumain);
            SetContentView(Resource.Layout.MainScreen);
            CreateSlidingMenu(Resource.Layout.sliding_menu);

            #region Верхнее меню для страницы Линия
            // Every lookup in these tile blocks is null-checked, so a layout that lacks a tile or
            // a child view simply skips it.
            View _top_line = FindViewById(Resource.Id.line_button);
            if (_top_line != null)
            {
                TextView _top_text_line = _top_line.FindViewById<TextView>(Resource.Id.top_menu_text);
                if (_top_text_line != null)
                    _top_text_line.Text = GetString(Resource.String.line_menu_icon_title);

                // Stays hidden until AdjustItemsCounter supplies a count and fades it in.
                tvEventCount = _top_line.FindViewById<TextView>(Resource.Id.top_menu_counter);
                if (tvEventCount != null)
                    tvEventCount.Visibility = ViewStates.Gone;

                ImageButton _top_ico_live_line = _top_line.FindViewById<ImageButton>(Resource.Id.top_menu_icon);
                if (_top_ico_live_line != null)
                {
                    _top_ico_live_line.SetImageResource(Resource.Drawable.icon_mnline);

                    _top_ico_live_line.Click += (a, e) =>
                    {
                        StartActivity(typeof(BetsSportTypesScreen));
                        this.OverridePendingTransition(Resource.Animation.activity_fading_in, Resource.Animation.activity_fading_out);
                    };
                }

                View _top_scores = _top_line.FindViewById(Resource.Id.scores_button);
                if (_top_scores != null)
                {
                    TextView _top_text_scores = _top_scores.FindViewById<TextView>(Resource.Id.top_submenu_text);
                    if (_top_text_scores != null)
                        _top_text_scores.Text = GetString(Resource.String.scores_menu_icon_title);

                    ImageButton _top_ico_scores = _top_scores.FindViewById<ImageButton>(Resource.Id.top_submenu_icon);
                    if (_top_ico_scores != null)
                    {
                        _top_ico_scores.SetImageResource(Resource.Drawable.icon_mnscores);

                        _top_ico_scores.Click += (a, e) =>
                        {
                            StartActivity(typeof(ScoresScreen));
                            this.OverridePendingTransition(Resource.Animation.activity_fading_in, Resource.Animation.activity_fading_out);
                        };
                    }

                    // Both the icon and the whole sub-tile open the same screen, so a tap anywhere
                    // on it works.
                    _top_scores.Click += (a, e) =>
                    {
                        StartActivity(typeof(ScoresScreen));
                        this.OverridePendingTransition(Resource.Animation.activity_fading_in, Resource.Animation.activity_fading_out);
                    };
                }
            }
            #endregion

            #region Верхнее меню для страницы Лайв
            View _top_menu = FindViewById<View>(Resource.Id.live_button);
            if (_top_menu != null)
            {
                TextView _top_text_live = _top_menu.FindViewById<TextView>(Resource.Id.top_menu_text);
                if (_top_text_live != null)
                    _top_text_live.Text = GetString(Resource.String.live_menu_icon_title);

                tvLiveLinesCount = _top_menu.FindViewById<TextView>(Resource.Id.top_menu_counter);
                if (tvLiveLinesCount != null)
                    tvLiveLinesCount.Visibility = ViewStates.Gone;


                ImageButton _top_ico_live = _top_menu.FindViewById<ImageButton>(Resource.Id.top_menu_icon);
                if (_top_ico_live != null)
                {
                    _top_ico_live.SetImageResource(Resource.Drawable.icon_mnline);

                    _top_ico_live.Click += (a, e) =>
                    {
                        StartActivity(typeof(LiveBetsSportTypesScreen));
                        this.OverridePendingTransition(Resource.Animation.activity_fading_in,Resource.Animation.activity_fading_out);
                    };

                    // Shows the "new" badge on the live tile.
                    TextView _top_new_live = _top_menu.FindViewById<TextView>(Resource.Id.top_submenu_new);
                    if (_top_new_live != null)
                        _top_new_live.Visibility = ViewStates.Visible;
                }

                View _top_live_scores = _top_menu.FindViewById(Resource.Id.live_scores_button);
                if (_top_live_scores != null)
                {
                    TextView _top_text_live_scores = _top_live_scores.FindViewById<TextView>(Resource.Id.top_submenu_text);
                    if (_top_text_live_scores != null)
                        _top_text_live_scores.Text = GetString(Resource.String.live_scores_menu_icon_title);

                    ImageButton _top_ico_live_scores = _top_live_scores.FindViewById<ImageButton>(Resource.Id.top_submenu_icon);
                    if (_top_ico_live_scores != null)
                    {
                        _top_ico_live_scores.SetImageResource(Resource.Drawable.icon_mnscores);

                        _top_ico_live_scores.Click += (a, e) =>
                        {
                            StartActivity(typeof(LiveScoresScreen));
                            this.OverridePendingTransition(Resource.Animation.activity_fading_in, Resource.Animation.activity_fading_out);
                        };
                    }

                    _top_live_scores.Click += (a, e) =>
                    {
                        StartActivity(typeof(LiveScoresScreen));
                        this.OverridePendingTransition(Resource.Animation.activity_fading_in, Resource.Animation.activity_fading_out);
                    };

                    TextView _top_new_live_scores = _top_live_scores.FindViewById<TextView>(Resource.Id.top_submenu_new);
                    if (_top_new_live_scores != null)
                        _top_new_live_scores.Visibility = ViewStates.Visible;
                }

                View _top_live_calendar = _top_menu.FindViewById(Resource.Id.live_calendar_button);
                if (_top_live_calendar != null)
                {
                    TextView _top_text_live_calendar = _top_live_calendar.FindViewById<TextView>(Resource.Id.top_submenu_text);
                    if (_top_text_live_calendar != null)
                        _top_text_live_calendar.Text = GetString(Resource.String.live_calendar_menu_icon_title);

                    ImageButton _top_ico_live_calendar = _top_live_calendar.FindViewById<ImageButton>(Resource.Id.top_submenu_icon);
                    if (_top_ico_live_calendar != null)
                    {
                        _top_ico_live_calendar.SetImageResource(Resource.Drawable.icon_mncalendar);

                        _top_ico_live_calendar.Click += (a, e) =>
                        {
                            StartActivity(typeof(LiveEventsCalendarScreen));
                            this.OverridePendingTransition(Resource.Animation.activity_fading_in, Resource.Animation.activity_fading_out);
                        };
                    }

                    _top_live_calendar.Click += (a, e) =>
                    {
                        StartActivity(typeof(LiveEventsCalendarScreen));
                        this.OverridePendingTransition(Resource.Animation.activity_fading_in, Resource.Animation.activity_fading_out);
                    };

                    TextView _top_new_live_calendar = _top_live_calendar.FindViewById<TextView>(Resource.Id.top_submenu_new);
                    if (_top_new_live_calendar != null)
                        _top_new_live_calendar.Visibility = ViewStates.Visible;
                }
            }
            #endregion

            #region Верхнее меню для страницы my total
            View _top_menu_my_total = FindViewById(Resource.Id.my_total_button);
            if (_top_menu_my_total != null)
            {
                TextView _top_text_my_total = _top_menu_my_total.FindViewById<TextView>(Resource.Id.top_menu_text);
                if (_top_text_my_total != null)
                    _top_text_my_total.Text = GetString(Resource.String.my_total_menu_icon_title);

                // The Toto tile never shows a counter.
                TextView _top_counter_my_total = _top_menu_my_total.FindViewById<TextView>(Resource.Id.top_menu_counter);
                if (_top_counter_my_total != null)
                    _top_counter_my_total.Visibility = ViewStates.Gone;

                ImageButton _top_ico_my_total = _top_menu_my_total.FindViewById<ImageButton>(Resource.Id.top_menu_icon);
                if (_top_ico_my_total != null)
                {
                    _top_ico_my_total.SetImageResource(Resource.Drawable.icon_mnmytoto);
                    _top_ico_my_total.Click += (a, e) =>
                    {
                        StartActivity(typeof(CurrentTotoSelect));
                        this.OverridePendingTransition(Resource.Animation.activity_fading_in, Resource.Animation.activity_fading_out);
                    };
                }
            }
            #endregion
            //toolbar
            var linearLayoutLineItem = FindViewById<Android.Widget.LinearLayout>(Resource.Id.line);
            // The toolbar shortcuts below repeat the tile navigation, each with the same fade
            // transition.
            if (linearLayoutLineItem != null)
            {
                linearLayoutLineItem.Click += (a, e) =>
                {
                    StartActivity(typeof(BetsSportTypesScreen));
                    this.OverridePendingTransition(Resource.Animation.activity_fading_in, Resource.Animation.activity_fading_out);
                };
            }

            var linearLayoutScoresItem = FindViewById<Android.Widget.LinearLayout>(Resource.Id.scores);
            if (linearLayoutScoresItem != null)
            {
                linearLayoutScoresItem.Click += (a, e) =>
                {
                    StartActivity(typeof(ScoresScreen));
                    this.OverridePendingTransition(Resource.Animation.activity_fading_in, Resource.Animation.activity_fading_out);
                };
            }

            var linearLayoutLiveItem = FindViewById<Android.Widget.LinearLayout>(Resource.Id.live);
            if (linearLayoutLiveItem != null)
            {
                linearLayoutLiveItem.Click += (a, e) =>
                {
                    StartActivity(typeof(LiveBetsSportTypesScreen));
                    this.OverridePendingTransition(Resource.Animation.activity_fading_in, Resource.Animation.activity_fading_out);
                };
            }

            var linearLayoutLiveScoreItem = FindViewById<Android.Widget.LinearLayout>(Resource.Id.liveScores);
            if (linearLayoutLiveScoreItem != null)
            {
                linearLayoutLiveScoreItem.Click += (a, e) =>
                {
                    StartActivity(typeof(LiveScoresScreen));
                    this.OverridePendingTransition(Resource.Animation.activity_fading_in, Resource.Animation.activity_fading_out);
                };
            }

            var LinearLayoutLiveCalendarItem = FindViewById<Android.Widget.LinearLayout>(Resource.Id.live_calendar);
            if (LinearLayoutLiveCalendarItem != null)
            {
                LinearLayoutLiveCalendarItem.Click += (a, e) =>
                {
                    StartActivity(typeof(LiveEventsCalendarScreen));
                    this.OverridePendingTransition(Resource.Animation.activity_fading_in, Resource.Animation.activity_fading_out);
                };
            }

            var LinearLayoutLiveTotoItem = FindViewById<Android.Widget.LinearLayout>(Resource.Id.MyToto);
            if (LinearLayoutLiveTotoItem != null)
            {
                // Starts invisible, keeping its layout space. ShowHideTotoMenu, called from
                // OnResume, decides whether it appears.
                LinearLayoutLiveTotoItem.Visibility = ViewStates.Invisible;
                LinearLayoutLiveTotoItem.Click += (a, e) =>
                {
                    StartActivity(typeof(CurrentTotoSelect));
                    this.OverridePendingTransition(Resource.Animation.activity_fading_in, Resource.Animation.activity_fading_out);
                };
            }


            RelativeLayout shoppingCart = FindViewById<RelativeLayout>(Resource.Id.shoppingCart);

            if (shoppingCart != null)
                shoppingCart.Click += (a, e) =>
                {
                    StartActivity(typeof(CartEditCheckout));
                    this.OverridePendingTransition(Resource.Animation.activity_fading_in, Resource.Animation.activity_fading_out);
                };

            // When opened from the service notification on a fresh launch, the downloader state is
            // reset. On recreation it is left alone, so an in-progress state survives.
            if (Intent.Action == PeriodicTasksService.ACTION_NOTIFICATION_CLICK)
            {
                if (savedInstanceState == null)
                    UpdateManager.ResetDownloaderState();
            }

            // Recreated: all three flags come from the bundle. Fresh start: they come from the
            // intent, with IsMajorUpdate defaulting to true when the extra is absent, and
            // userDeclinedMinorUpdate stays false.
            if (savedInstanceState != null)
            {
                showUpdateDialog = savedInstanceState.GetBoolean(EXTRA_SHOW_DIALOG, false);
                IsMajorUpdate = savedInstanceState.GetBoolean(EXTRA_IS_MAJOR_UPDATE, false);
                userDeclinedMinorUpdate = savedInstanceState.GetBoolean(EXTRA_IS_USER_DECLINED_MINOR_UPDATE, false);
            }
            else
            {
                showUpdateDialog = this.Intent.GetBooleanExtra(EXTRA_SHOW_DIALOG, false);
                IsMajorUpdate = this.Intent.GetBooleanExtra(EXTRA_IS_MAJOR_UPDATE, true);
            }

            //Скрываем прогрессбар окна
            var progressBarLoader = _viewContent.FindViewById<LinearLayout>(Resource.Id.progressBarLoader);
            // This screen needs no loading indicator, so it is hidden.
            if (progressBarLoader != null)
                progressBarLoader.Visibility = ViewStates.Gone;


            // The main screen shows the logo instead of a text title.
            Title = "";
            toolbar_logo.Visibility = ViewStates.Visible;
            //разделитель между header и контентом
            FindViewById<View>(Resource.Id.toolbar_divider).Visibility = ViewStates.Gone;

            // OnDrawerClosed applies this again after each close of the drawer.
            toolbar_title.Clickable = false;

            //включаем аналитику ГАС-а
            try
            {
                // Analytics setup errors are swallowed so that startup continues.
                GAService.GetGASInstance().Initialize(this);
            }
            catch (Exception)
            {
                //nop
            }

        }

        /// <summary>
        /// Writes the three update flags under the same keys that OnCreate reads back.
        /// </summary>
        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            //Major upate?
            outState.PutBoolean(EXTRA_IS_MAJOR_UPDATE, IsMajorUpdate);

            //Показывался ли диалог обновления (когда клиент свернул окно с дилогом, и должен вывалиться тост о скачивании обновления)
            outState.PutBoolean(EXTRA_SHOW_DIALOG, showUpdateDialog);

            //Отменял ли клиент обновление (когда клиент отменил скачивание обновления)
            outState.PutBoolean(EXTRA_IS_USER_DECLINED_MINOR_UPDATE, userDeclinedMinorUpdate);
        }

        /// <summary>
        /// Dismissing both dialogs triggers their DismissEvent handlers, which set the fields to
        /// null. OnResume then rebuilds whichever dialog the current state needs.
        /// </summary>
        protected override void OnStop()
        {
            this.updateDialog?.Dismiss();

            if (this.progDialog != null)
                progDialog.Dismiss();

            base.OnStop();
        }

        protected override void OnStart()
        {
            base.OnStart();
        }
        
        #endregion

        /// <summary>
        /// Asks the service to start downloading. Progress and completion come back through
        /// updateReceiver, and the existing comment below covers the notification cancel.
        /// </summary>
        protected override void StartUpdate()
        {
            var intent = new Intent(this, typeof(PeriodicTasksService));

            intent.SetAction(PeriodicTasksService.ACTION_DOWNLOAD_NEW_VERSION);

            StartService(intent);

            //надо убрать возможно выскочившую нотификашку об обновлении
            NotificationManager notificationManager = (NotificationManager)this.GetSystemService(NotificationService);
            notificationManager.Cancel(1);
        }

        /// <summary>
        /// The None case dismisses any open prompt, shows a snackbar only after a manual check, and
        /// returns. A minor update is skipped once the user has declined it. The title is formatted
        /// with the stored available version code, or -1 if none is stored. Any previous prompt is
        /// replaced, and the new one cannot be canceled.
        /// </summary>
        protected void ShowUpdateDialog(UpdateAvailabilityEnum update_status)
        {
            if (update_status == UpdateAvailabilityEnum.None)
            {
                if (updateDialog != null)
                {
                    updateDialog.Dismiss();
                }

                if (isUpdateButtonClicked)
                {
                    Snackbar.Make(_viewContent,
                        Resource.String.update_not_downloaded_no_updates_available, Snackbar.LengthLong).Show();

                    isUpdateButtonClicked = false;
                }

                return;
            }

            var longVersionCode = SettingsManager.localSettings.GetLong(SettingsKeys.BCM_UPDATE__AVAILABLE_VERSION_CODE, -1);

            string titleString;

            if (update_status == UpdateAvailabilityEnum.Minor)
            {
                if (userDeclinedMinorUpdate)
                    return;

                titleString = string.Format(GetString(Resource.String.nonmandatory_update_availible), longVersionCode);
            }
            else
                titleString = string.Format(GetString(Resource.String.mandatory_update_title), longVersionCode);

            if (updateDialog != null)
                updateDialog.Dismiss();

            var dlgBdr = new AlertDialog.Builder(this);

            dlgBdr.SetTitle(titleString);
            dlgBdr.SetMessage(Resource.String.update_notification_dialog);


            // Yes leads through the permission check to the download. For a Major update the
            // negative button reads "No" and exits the app. For a Minor one it reads "Later" and
            // only sets userDeclinedMinorUpdate.
            dlgBdr.SetCancelable(false)
                .SetPositiveButton(Resource.String.common_yes, (a, e) => { AskWritePermissionsAndUpdate(); })
                .SetNegativeButton(update_status == UpdateAvailabilityEnum.Major ? Resource.String.common_no : Resource.String.common_later,
                    (a, e) =>
                    {
                        if (update_status == UpdateAvailabilityEnum.Major)
                            ApplicationExit();
                        else
                            userDeclinedMinorUpdate = true;
                    });

            updateDialog = dlgBdr.Create();

            // Clearing the field on dismiss lets the None branch, OnStop and the next prompt
            // detect whether a dialog is showing.
            updateDialog.DismissEvent += (a, e) => updateDialog = null;

            updateDialog.Show();
        }
        #region Обрабатываем запрос на доступ к памяти

        /// <summary>
        /// For REQ_UPDATE_SAVE it looks up the storage permission in the returned array. If it was
        /// granted, the download starts. If it is absent, for example because the arrays came back
        /// empty after an interrupted request, or if it was denied, a snackbar explains the
        /// failure. Other request codes go to the base class.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            if (requestCode == REQ_UPDATE_SAVE)
            {
                var indx = Array.IndexOf(permissions, Android.Manifest.Permission.WriteExternalStorage);

                if (indx > -1)
                {
                    if (grantResults[indx] == Permission.Granted)
                    {
                        StartUpdate();
                        return;
                    }
                }

                Snackbar.Make(_viewContent,
                    Resource.String.update_dialog_fail_permission, Snackbar.LengthLong).Show();
            }
            else base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }
        #endregion

        /// <summary>
        /// Runs after the base handling. The flag changes and the prompt are marshalled to the UI
        /// thread. While a download is running no prompt is shown, so the progress dialog is not
        /// covered.
        /// </summary>
        public override void OnUpdatesChecked(UpdateAvailabilityEnum check_result, bool check_completed)
        {
            base.OnUpdatesChecked(check_result, check_completed);

            RunOnUiThread(() =>
            {
                IsMajorUpdate = true;

                // Only a Major result marks the update as mandatory. Minor and None clear the
                // flag.
                showUpdateDialog = check_result == UpdateAvailabilityEnum.Major;

                if (UpdateManager.DownloaderState != UpdateDownloader.StateEnum.Downloading)
                    ShowUpdateDialog(check_result);
            });
        }

        #region Обрабатываем ситуацию с родителем кнопки корзины и обновлением линии

        /// <summary>
        /// The update item is hidden while the drawer covers the screen.
        /// </summary>
        protected override void OnDrawerOpened(object sender, ActionBarDrawerEventArgs e)
        {
            base.OnDrawerOpened(sender, e);
            if (updateMenuItem != null)
                updateMenuItem.SetVisible(false);
        }

        /// <summary>
        /// Restores the update item. The title is set non-clickable again to match OnCreate.
        /// </summary>
        protected override void OnDrawerClosed(object sender, ActionBarDrawerEventArgs e)
        {
            base.OnDrawerClosed(sender, e);
            toolbar_title.Clickable = false;
            if (updateMenuItem != null)
                updateMenuItem.SetVisible(true);
        }

        #endregion

        #region Меню ТОТО

        /// <summary>
        /// Shows the Toto tile and tab, or removes them (Gone), depending on
        /// AuthorizationManager.IsTotoAvailable. The toolbar MyToto item instead switches between
        /// Visible and Invisible, so the toolbar keeps its spacing.
        /// </summary>
        void ShowHideTotoMenu()
        {
            View totoMenu = FindViewById(Resource.Id.my_total_button);
            if (totoMenu != null)
                totoMenu.Visibility = AuthorizationManager.IsTotoAvailable
                    ? ViewStates.Visible
                    : ViewStates.Gone;

            View totoTab = FindViewById(Resource.Id.tab_toto);
            if (totoTab != null)
                totoTab.Visibility = AuthorizationManager.IsTotoAvailable
                    ? ViewStates.Visible
                    : ViewStates.Gone;

            ((Android.Views.View) this.FindViewById<LinearLayout>(Resource.Id.MyToto)).Visibility =
                AuthorizationManager.IsTotoAvailable ? ViewStates.Visible : ViewStates.Invisible;
        }

        #endregion

        /// <summary>
        /// These manager handlers are marshalled to the UI thread before they touch views.
        /// </summary>
        void OnAuthorizationChanged(bool isAuthorized)
        {
            RunOnUiThread(() =>
            {
                AdjustShoppingCartCounter();
                ShowHideTotoMenu();
            });
        }

        void OnCartChanged()
        {
            RunOnUiThread(() => AdjustShoppingCartCounter());
        }

        void OnAccountInfoChanged(Core.BL.AccountInfo accountInfo)
        {
            RunOnUiThread(() => AdjustShoppingCartCounter());
        }

        /// <summary>
        /// When authorized, the cart fades to full alpha and the counter shows the item count. The
        /// counter is Gone when the count is 0 or the cart or its items are null, because the
        /// lifted comparison is then false. Example: 3 items gives "3", shown; 0 gives Gone. When
        /// not authorized, the cart is hidden and its alpha reset to 0, so the next appearance
        /// fades in.
        /// </summary>
        private void AdjustShoppingCartCounter()
        {
            var cartLayout = FindViewById<RelativeLayout>(Resource.Id.shoppingCart);

            if (AuthorizationManager.IsAuthorized)
            {
                cartLayout.Visibility = ViewStates.Visible;

                if (Build.VERSION.SdkInt >= BuildVersionCodes.Honeycomb)
                    cartLayout.Animate().Alpha(1f).SetDuration(500).Start();

                var cartCounter = FindViewById<TextView>(Resource.Id.shoppingCartCounter);
                cartCounter.Text = HybridCartManager.CurrentCart?.Items?.Count.ToString();
                cartCounter.Visibility = HybridCartManager.CurrentCart?.Items?.Count > 0
                    ? ViewStates.Visible
                    : ViewStates.Gone;

                FindViewById<TextView>(Resource.Id.shoppingCartText).Text = GetString(Resource.String.cart_menu_title);
                return;
            }

            cartLayout.Visibility = ViewStates.Gone;

            if (Build.VERSION.SdkInt >= BuildVersionCodes.Honeycomb)
                cartLayout.Alpha = 0f;
        }

        #region Отображаем информацию о выбранном в сайдбаре

        /// <summary>
        /// Subscribes to the manager events that OnPause removes, refreshes all counters and
        /// registers the update receiver. Broadcasts sent while the activity was paused were
        /// missed, so it then reads UpdateManager.DownloaderState directly and reconciles the UI
        /// with it.
        /// </summary>
        protected override async void OnResume()
        {
            base.OnResume();

            SetAnalyticsScreen("Main Menu Screen");

            AuthorizationManager.AuthorizationChanged += OnAuthorizationChanged;
            AuthorizationManager.AccountInfoChanged += OnAccountInfoChanged;
            HybridCartManager.CartChanged += OnCartChanged;
            NotificationsManager.NotificationsChanged += AdjustNotificationItemsCounter;

            AdjustNotificationItemsCounter();

            AdjustShoppingCartCounter();

            ShowHideTotoMenu();

            IntentFilter inf = new IntentFilter();
            inf.AddAction(PeriodicTasksService.ACTION_DOWNLOADING_STATE_CHANGED);
            inf.AddAction(PeriodicTasksService.ACTION_NEW_VERSION_DOWNLOADING);

            LocalBroadcastManager.GetInstance(this).RegisterReceiver(this.updateReceiver, inf);

            var status = UpdateManager.DownloaderState;

            // The download finished while the screen was away, so the installer starts now.
            if (status == UpdateDownloader.StateEnum.DownloadCompleted)
            {
                OnUpdaterStateChanged(UpdateManager.UpdateDownloader.StateEnum.DownloadCompleted, null);
            }
            else if (status == UpdateDownloader.StateEnum.Downloading)
            {
                // Reopens the progress dialog with the current numbers.
                var progress = UpdateManager.DownloaderProgress;
                OnDownloadProgressChanged(progress.Item1, progress.Item2);
            }
            else if (status == UpdateDownloader.StateEnum.Idle)
            {
                // Both stored codes default to the installed version code, so a missing key never
                // counts as an update. Example: installed 40, user code 42 gives a mandatory
                // prompt. Installed 40, user code 40, available 41, not declined gives a minor
                // prompt.
                var lastVersion = ((GuiApp)(this.Application)).GetVersionCode();

                var availableVersion = SettingsManager.localSettings.GetLong(SettingsKeys.BCM_UPDATE__AVAILABLE_VERSION_CODE, lastVersion);
                var userVersion = SettingsManager.localSettings.GetLong(SettingsKeys.USER_UPDATE__AVAILABLE_VERSION_CODE, lastVersion);

                showUpdateDialog = lastVersion < userVersion;

                // Once IsMajorUpdate has been cleared, the download starts without any prompt.
                if (!IsMajorUpdate)
                {
                    AskWritePermissionsAndUpdate();
                }
                else if (showUpdateDialog)
                {
                    // In this branch showUpdateDialog is true, so the prompt is always Major.
                    ShowUpdateDialog(showUpdateDialog ? UpdateAvailabilityEnum.Major : UpdateAvailabilityEnum.Minor);
                }
                else if (availableVersion > lastVersion && !userDeclinedMinorUpdate)
                {
                    // Here showUpdateDialog is false, so the prompt is Minor.
                    ShowUpdateDialog(showUpdateDialog ? UpdateAvailabilityEnum.Major : UpdateAvailabilityEnum.Minor);
                }
            }
            else if (status == UpdateDownloader.StateEnum.DownloadError || status == UpdateDownloader.StateEnum.DownloadCanceled)
            {
                // After a failed or canceled download, the prompt is reopened only if either flag
                // marks the update as major.
                if (IsMajorUpdate || showUpdateDialog)
                    ShowUpdateDialog(showUpdateDialog ? UpdateAvailabilityEnum.Major : UpdateAvailabilityEnum.Minor);
            }

            // Runs on every resume until the user opts out or the old package is gone.
            RemoveOldPackageIfNeeded();
        }

        #endregion

        /// <summary>
        /// Skipped once the opt-out preference is stored. If the hard-coded legacy package is
        /// installed, the prompt offers three choices: Yes opens the system uninstall screen, the
        /// neutral button stores the opt-out, and No does nothing, so the prompt returns on the
        /// next resume. Any exception is swallowed.
        /// </summary>
        protected void RemoveOldPackageIfNeeded()
        {
            try
            {
                var oldPackageName = "com." + "beltetra" + "android";

                var preferences = GetSharedPreferences(
                "beltetra", FileCreationMode.Private);

                if (!preferences.GetBoolean(ASK_OLD_VERSION_REMOVE, false))
                    if (IsPackageInstalled(oldPackageName))
                    {
                        // The builder is disposed after Create. The dialog itself is kept in
                        // oldVersionDialog so OnPause can dismiss it.
                        using (var dlgBdr = new AlertDialog.Builder(this))
                        {
                            dlgBdr.SetTitle(Resource.String.common_old_version_dialog_title)
                                .SetCancelable(false)
                                .SetMessage(Resource.String.common_old_version_dialog_text)
                                .SetPositiveButton(GetString(Resource.String.common_yes), (___, ____) => { UninstallPackage(oldPackageName); })
                                .SetNeutralButton(GetString(Resource.String.common_old_version_dialog_do_not_show_again), (___, ____) =>
                                        {
                                            preferences.Edit().PutBoolean(ASK_OLD_VERSION_REMOVE, true).Apply();
                                        })
                                .SetNegativeButton(GetString(Resource.String.common_no), (s, e) => { });

                            oldVersionDialog = dlgBdr.Create();

                            oldVersionDialog.DismissEvent += (_, __) => oldVersionDialog = null;

                            oldVersionDialog.Show();
                        }
                    }
            }
            catch (Exception)
            {
                //nop
            }
        }

        /// <summary>
        /// ActionDelete with a "package:" URI opens the system uninstall confirmation. Failures to
        /// start it are ignored.
        /// </summary>
        protected void UninstallPackage(String packageName)
        {
            try
            {
                Intent intent = new Intent(Intent.ActionDelete);
                intent.SetData(Android.Net.Uri.Parse("package:" + packageName));
                this.StartActivity(intent);
            }
            catch (Exception)
            {
                //nop
            }
        }

        /// <summary>
        /// GetPackageInfo throws when the package is not installed. Any exception is treated as not
        /// installed.
        /// </summary>
        protected bool IsPackageInstalled(String packageName)
        {
            try
            {
                var pm = this.ApplicationContext.PackageManager;
                pm.GetPackageInfo(packageName, PackageInfoFlags.Activities);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Mirrors OnResume: the static manager events are unsubscribed so they do not call into a
        /// paused activity, the broadcast receiver is unregistered, and the old-package prompt is
        /// dismissed.
        /// </summary>
        protected override void OnPause()
        {
            base.OnPause();
            AuthorizationManager.AuthorizationChanged -= OnAuthorizationChanged;
            HybridCartManager.CartChanged -= OnCartChanged;
            AuthorizationManager.AccountInfoChanged -= OnAccountInfoChanged;
            NotificationsManager.NotificationsChanged -= AdjustNotificationItemsCounter;
            LocalBroadcastManager.GetInstance(this).UnregisterReceiver(this.updateReceiver);
            if (oldVersionDialog != null)
            {
                this.oldVersionDialog.Dismiss();
                this.oldVersionDialog = null;
            }
        }

        #region Создание меню

        /// <summary>
        /// Inflates the toolbar menu and gives the notifications item its custom action view.
        /// Tapping that view opens the Notifications screen. The counter is refreshed here because
        /// earlier calls to AdjustNotificationItemsCounter do nothing while menuItemThemes is null.
        /// </summary>
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.main_menu, menu);

            this.menuItemThemes = menu.FindItem(Resource.Id.menuItemThemes);

            this.updateMenuItem = menu.FindItem(Resource.Id.menuItemUpdate);

            this.menuItemThemes.SetVisible(true);

            this.menuItemThemes.SetActionView(Resource.Layout.toolbar_menu_item_notification);

            var view = ((RelativeLayout)(this.menuItemThemes.ActionView));
            view.FindViewById<ImageView>(Resource.Id.imgNotifications).SetImageResource(Resource.Drawable.profile_notif);

            view.Click += (sender, e) =>
            {
                Logging.Log("Notifications button clicked");
                StartActivity(typeof(Notifications));
                this.OverridePendingTransition(Resource.Animation.activity_fading_in, Resource.Animation.activity_fading_out);
            };

            AdjustNotificationItemsCounter();

            return base.OnCreateOptionsMenu(menu);
        }

        /// <summary>
        /// Does nothing until the menu exists. Otherwise it sets the count text on the UI thread
        /// and hides the item when there are no notifications.
        /// </summary>
        private void AdjustNotificationItemsCounter()
        {
            if (this.menuItemThemes != null)
            {
                RunOnUiThread(() =>
                {
                    var title = ((RelativeLayout)(this.menuItemThemes.ActionView)).FindViewById<TextView>(Resource.Id.txtCount);
                    title.Text = NotificationsManager.Notifications.Count.ToString();
                    this.menuItemThemes.SetVisible(NotificationsManager.Notifications.Count > 0);
                }
                );
            }
        }

        #endregion

        /// <summary>
        /// If write access to external storage is missing, it requests it and the flow continues in
        /// OnRequestPermissionsResult. Otherwise the download starts at once.
        /// </summary>
        protected void AskWritePermissionsAndUpdate()
        {
            const string permission = Android.Manifest.Permission.WriteExternalStorage;

            if (ContextCompat.CheckSelfPermission(this, permission) != Permission.Granted)
            {
                //Request
                RequestPermissions(new string[] { permission }, REQ_UPDATE_SAVE);
                return;
            }

            StartUpdate();
        }

        /// <summary>
        /// The update item asks the service for a manual version check. The result returns through
        /// OnUpdatesChecked. The flags are set first, so a None result shows the snackbar and a
        /// minor update is offered again even if it was declined earlier.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            int id = item.ItemId;

            switch (id)
            {
                case (Resource.Id.menuItemUpdate):
                    Intent intent = new Intent(this.ApplicationContext, typeof(PeriodicTasksService));

                    intent.SetAction(PeriodicTasksService.ACTION_CHECK_VERSION);

                    isUpdateButtonClicked = true;

                    userDeclinedMinorUpdate = false;

                    StartService(intent);
                    return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        #region Проверяем доступность гугл плея
        /// <summary>
        /// Returns true only on ConnectionResult.Success. For an error the user can resolve, the
        /// Play Services error dialog is shown with PLAY_SERVICES_RESOLUTION_REQUEST. Otherwise a
        /// warning is logged. Both failure paths return false.
        /// </summary>
        public bool IsPlayServicesAvailable()
        {
            var googleAPI = GoogleApiAvailability.Instance;
            int resultCode = googleAPI.IsGooglePlayServicesAvailable(this);
            if (resultCode != ConnectionResult.Success)
            {
                if (googleAPI.IsUserResolvableError(resultCode))
                {
                    googleAPI.GetErrorDialog(this, resultCode, PLAY_SERVICES_RESOLUTION_REQUEST).Show();
                }
                else
                {
                    Logging.Warning("This device is not supported.");
                }
                return false;
            }
            return true;
        }
        #endregion

        /// <summary>
        /// Results for PLAY_SERVICES_RESOLUTION_REQUEST are consumed here. All other request codes
        /// go to the base class.
        /// </summary>
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            if (requestCode != PLAY_SERVICES_RESOLUTION_REQUEST)
                base.OnActivityResult(requestCode, resultCode, data);
        }
    }
}
