/*
 * Keeps one shared, in-memory set of the current user's general settings and sends part of it to
 * the server through the data-access SettingsManager. GeneralSettings writes each changed host
 * value straight to local preferences and commit, while changing a favorites sum only clears
 * IsSaved. UpdateUserSettingsTaskAsync sends the favorites sums only when the user is authorized
 * and IsSaved is false, then sets IsSaved back to true once the server reports Ok. The static
 * constructor and every active-segment change raise GeneralSettingsChangedEvent with the shared
 * settings object, so subscribers get that object again.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;


using Core.BL.Managers;
using Core.DAL;
using Core.DL;
using fastJSON;

namespace Core.BL.Managers
{
    //singletone
    public static class SettingsManager
    {
        /// <summary>
        /// Handlers receive the shared CurrentUserSettings instance, not a copy.
        /// </summary>
        public delegate void UserSettingsChangedEventHandler(GeneralSettings UserSettings);
        /// <summary>
        /// Shared preference store. The host setters in GeneralSettings write to it and commit on
        /// every real change.
        /// </summary>
        public static LocalSettings localSettings = new LocalSettings();
		/// <summary>
		/// The preference key of the Unix time of the last settings update.
		/// </summary>
		public const string CACHE_PREV_UPDATE_TIMESTAMP = "CachePrevUpdateTimestamp";
        /// <summary>
        /// Holds the host names, the three favorites sums and a key/value map of app options. Only
        /// the favorites sums take part in IsSaved tracking and in the JSON sent to the server.
        /// </summary>
        public class GeneralSettings
        {
            private string _HostHelpdesk;
            private string _HostMain;
            public long ModifyDate;
            private Dictionary<string, object> _CurrentAppSettings;
            public string HostHelpdesk
            {
                get
                {
                    return _HostHelpdesk;
                }

                set
                {
                    // The comparison skips the preference write and commit when the same host is
                    // assigned again. Host changes never touch IsSaved, so they are not part of a
                    // server update.
                    if (_HostHelpdesk != value)
                    {
                        _HostHelpdesk = value;
                        localSettings.PutValue(Constants.PrefKeyHostHelpdesk, value);
                        localSettings.Commit();
                    }
                }
            }

            public string HostMain
            {
                get
                {
                    return _HostMain;
                }

                set
                {
                    if (_HostMain != value)
                    {
                        _HostMain = value;
                        localSettings.PutValue(Constants.PrefKeyHostMain, value);
                        localSettings.Commit();
                    }
                }
            }

            public Dictionary<string, object> CurrentAppSettings
            {
                get
                {
                    return _CurrentAppSettings;
                }

                set
                {
                    _CurrentAppSettings = value;
                }
            }

            /// <summary>
            /// Cleared by each favorites setter that changes a value, and set back to true only by
            /// UpdateUserSettingsTaskAsync after an Ok reply.
            /// </summary>
            public bool IsSaved = true;

            /// <summary>
            /// The backing fields start as null, so assigning the defaults here goes through the
            /// setters and leaves a new instance with IsSaved false.
            /// </summary>
            public GeneralSettings()
            {
                FavoritesSum1 = DefaultFavoritesSum1;
                FavoritesSum2 = DefaultFavoritesSum2;
                FavoritesSum3 = DefaultFavoritesSum3;

                // Interval and timeout values are in seconds, as UpdateAccountInfoInterval shows
                // by multiplying by 1000. Entries are boxed ints or bools, and IsSettingEnabled
                // reports only the bool ones.
                CurrentAppSettings = new Dictionary<string, object>()
                {
                    {Constants.CurrentUserSettingsEnableTransitionAnimation, true },
                    {Constants.CurrentUserSettingsEnableMainViewAutoUpdating, false },
                    {Constants.CurrentUserSettingsKeepActiveSportSegment, true },
                    { Constants.CurrentUserSettingsOddsValueChangingInPlayBetConfirmationEnabled, true },
                    {Constants.CurrentUserSettingsMainViewReloadingFreezeInterval, 600},
                    {Constants.CurrentUserSettingsMainViewAutoUpdateTimeout, 300},
                    {Constants.CurrentUserSettingsMarketSortingOrderNumber, 0 },
                    { Constants.CurrentUserSettingsTopMatchesCount, 20 },
                    {Constants.CurrentUserSettingsMarketSortingOrderDescendingEnabled, false },
                    {Constants.CurrentUserSettingsLiveScoresScreenAutoUpdatingEnabled, false},
                    { Constants.CurrentUserSettingsOddsValueChangingUserMaxPercentage, 60 },
                    {Constants.CurrentUserSettingsTopEventsPeriodDays, 2 },
                    {Constants.CurrentUserSettingsTopEventsEnableSwitch, false },
                    {Constants.CurrentUserSettingsAlwaysBlockScreenOrientationCheckBox, false},
                    {Constants.CurrentUserSettingsMainViewMaxCachedTimeBetweenReload, 600},
                    {Constants.CurrentUserSettingsUpdateSettingsInterval, 300},
                    { Constants.CurrentUserSettingsOddsValueChangingUserMinPercentage, 300 },
                    {Constants.CurrentUserSettingsLiveScoresScreenAutoUpdatingTimeout, 10},//10 seconds
                    { Constants.CurrentUserSettingsDisplayItemsCountOnBetSlip , 600 },
                    { Constants.CurrentUserSettingsOddsValueChangingUserEnabled, true },
                    { Constants.CurrentUserSettingsShowSubCouponEnableSwitch, true },
                    { Constants.CurrentUserSettingsTicketSharingAutoAccountingEnabled, false },
                    { Constants.CurrentUserSettingsFavoritesSum1, true },
                    {Constants.CurrentUserSettingsUpdateAccountInfoInterval, 300}//300 seconds
                };
            }

            /// <summary>
            /// Serializes only the three favorites sums and reads them through their getters, so
            /// the segment scaling reaches the payload. With the defaults and segment 2, the JSON
            /// carries 10000, 50000 and 100000.
            /// </summary>
            public override string ToString()
            {
                return JSON.ToJSON(new Dictionary<string, object>() { { Constants.FavoritesSum1, FavoritesSum1 }, { Constants.FavoritesSum2, FavoritesSum2 }, { Constants.FavoritesSum3, FavoritesSum3 } });
            }

            public const double DefaultFavoritesSum1 = 100;
            public const double DefaultFavoritesSum2 = 500;
            public const double DefaultFavoritesSum3 = 1000;

            public double? favoritesSum1;
            public double? favoritesSum2;
            public double? favoritesSum3;

            public double? FavoritesSum1
            {
                // The value is scaled only while the stored value still equals the default and the
                // active segment's Id is 2. For example, 100 becomes 10000. A custom value or null
                // is returned unchanged.
                get{ return (favoritesSum1 == DefaultFavoritesSum1 && SegmentsManager.ActiveSegment.Id == 2) ? favoritesSum1 * 100 : favoritesSum1; }
                // Compares against the raw field, not the scaled getter, so assigning 10000 in
                // segment 2 stores 10000 and marks the settings unsaved.
                set { if (favoritesSum1 != value) { favoritesSum1 = value; IsSaved = false; } }
            }

            public double? FavoritesSum2
            {
                get { return (favoritesSum2 == DefaultFavoritesSum2 && SegmentsManager.ActiveSegment.Id == 2) ? favoritesSum2 * 100 : favoritesSum2; }
                set { if (favoritesSum2 != value) { favoritesSum2 = value; IsSaved = false; } }
            } 

            public double? FavoritesSum3
            {
                get { return (favoritesSum3 == DefaultFavoritesSum3 && SegmentsManager.ActiveSegment.Id == 2) ? favoritesSum3 * 100 : favoritesSum3; }
                set { if (favoritesSum3 != value) { favoritesSum3 = value; IsSaved = false; } }
            } 
        }

        /// <summary>
        /// Result of a settings upload. Status and Message travel alongside the CallError kept by
        /// the base class.
        /// </summary>
        public class UpdateUserSettingEventArgs : BaseApiCallCompletedEventArgs
        {
            public enum UpdateStatus
            {
                Ok = 0,
                Error = 1
            }
            private UpdateStatus _Status;
            public UpdateStatus Status
            {
                get
                {
                    return _Status;
                }

                set
                {
                    _Status = value;
                }
            }
            private string _Message;
            public string Message
            {
                get
                {
                    return _Message;
                }

                set
                {
                    _Message = value;
                }
            }
            public UpdateUserSettingEventArgs(UpdateStatus Status, string Message, CallError error)
                : base(error)
            {
                this.Status = Status;
                this.Message = Message;
            }

        }

        //Actions
        public static event UserSettingsChangedEventHandler GeneralSettingsChangedEvent = delegate { };

        /// <summary>
        /// Runs once before the class is first used: it subscribes to segment changes, then raises
        /// GeneralSettingsChangedEvent for the first time.
        /// </summary>
        static SettingsManager()
        {
            SegmentsManager.ActiveSegmentChangedEvent += OnActiveSegmentChanged;

            InitManager();
        }

        /// <summary>
        /// Raises the settings event again after a segment change, when the favorites getters may
        /// switch between scaled and unscaled values.
        /// </summary>
        private static async void OnActiveSegmentChanged(Segment _)
        {
            await SettingsManager.InitManager();
        }

        /// <summary>
        /// The only GeneralSettings instance the manager exposes. Nothing in this class replaces
        /// it, so callers may keep the reference.
        /// </summary>
        private static GeneralSettings _currentUserSettings = new GeneralSettings();
        public static GeneralSettings CurrentUserSettings
        {
            get
            {
                return _currentUserSettings;
            }
        }

        /// <summary>
        /// Raises GeneralSettingsChangedEvent with the shared instance. The event starts with an
        /// empty delegate, so the invocation has a target even with no subscribers.
        /// </summary>
        public static void UpdateGeneralSettings(GeneralSettings NewSettings)
        {
            GeneralSettingsChangedEvent?.Invoke(CurrentUserSettings);
        }

        /// <summary>
        /// In milliseconds: 300000 ms is 300 seconds.
        /// </summary>
        private static long _UpdateSettingsInterval = 300000;//300 seconds
        public static long UpdateSettingsInterval { get { return _UpdateSettingsInterval; } private set { _UpdateSettingsInterval = value; } }

        private static long _UpdateAccountInfoInterval = 300000;//300 seconds    //default valuee
        /// <summary>
        /// The getter prefers the dictionary entry, which is stored in seconds, and converts it to
        /// milliseconds: the default 300 becomes 300000. The field is used only when the key is
        /// absent.
        /// </summary>
        public static long UpdateAccountInfoInterval
        {
            get
            {
                if (CurrentUserSettings.CurrentAppSettings.ContainsKey(Constants.CurrentUserSettingsUpdateAccountInfoInterval))
                    return Convert.ToInt64(CurrentUserSettings.CurrentAppSettings[Constants.CurrentUserSettingsUpdateAccountInfoInterval]) * 1000;

                return _UpdateAccountInfoInterval;
            }
            // Stores the value back in seconds using long integer division, so 1500 ms is saved as
            // 1. The key is added if it is missing.
            private set
            {
                var newValue = value;
                _UpdateAccountInfoInterval = newValue;
                if (!CurrentUserSettings.CurrentAppSettings.ContainsKey(Constants.CurrentUserSettingsUpdateAccountInfoInterval))
                    CurrentUserSettings.CurrentAppSettings.Add(Constants.CurrentUserSettingsUpdateAccountInfoInterval, value / 1000);
                else
                    CurrentUserSettings.CurrentAppSettings[Constants.CurrentUserSettingsUpdateAccountInfoInterval] = value / 1000;
            }
        }

        /// <summary>
        /// Invokes the event synchronously. With no awaits inside, the returned task is already
        /// complete when the caller gets it.
        /// </summary>
        public static async Task InitManager()
        {
            if (GeneralSettingsChangedEvent != null)
                GeneralSettingsChangedEvent(CurrentUserSettings);
        }

        /// <summary>
        /// Returns false when the key is missing or its value is not a bool. For example, the
        /// TopMatchesCount entry (20) gives false.
        /// </summary>
        public static bool IsSettingEnabled(string SettingKey)
        {
            if (CurrentUserSettings != null && CurrentUserSettings.CurrentAppSettings.ContainsKey(SettingKey) && CurrentUserSettings.CurrentAppSettings[SettingKey] is bool)
            {
                return (bool)CurrentUserSettings.CurrentAppSettings[SettingKey];
            }
            return false;
        }

        /// <summary>
        /// Returns an Error result without a network call in two cases: when the user is not
        /// authorized (with a BL CallError), or when there are no unsaved changes (with no error).
        /// </summary>
        public static async Task<UpdateUserSettingEventArgs> UpdateUserSettingsTaskAsync(CancellationToken token)
        {
            if (!AuthorizationManager.IsAuthorized)
                return new UpdateUserSettingEventArgs(UpdateUserSettingEventArgs.UpdateStatus.Error, null, new CallError(CallError.ErrorTypes.BL));

            if (SettingsManager.CurrentUserSettings == null || SettingsManager.CurrentUserSettings.IsSaved)
                return new UpdateUserSettingEventArgs(UpdateUserSettingEventArgs.UpdateStatus.Error, null, null);

            
            // Qualified with DAL because the data-access class has the same name as this one. The
            // body is the JSON from GeneralSettings.ToString.
            var updateUserSettingEventArgs = await DAL.SettingsManager.UpdateUserSettingsTaskAsync(token, AuthorizationManager.AuthorizationToken, SettingsManager.CurrentUserSettings.ToString());

            // An error is handed to AuthorizationManager to check. Only an error-free Ok reply
            // marks the settings as saved, so a failed upload is retried on the next call.
            if (updateUserSettingEventArgs.Error != null)
                AuthorizationManager.CheckAuthorizationError(updateUserSettingEventArgs.Error);
            else if (updateUserSettingEventArgs.Status == UpdateUserSettingEventArgs.UpdateStatus.Ok)
                SettingsManager.CurrentUserSettings.IsSaved = true;

            return updateUserSettingEventArgs;
        }

        /// <summary>
        /// Passes md and the cancellation token through to the data layer. The loaded settings are
        /// returned to the caller but not stored in CurrentUserSettings.
        /// </summary>
        public static async Task<GeneralSettings> GetUserSettingsTaskAsync(CancellationToken token, long md)
        {
            // An unauthorized caller still makes the request, just with a null token.
            string token4Request = AuthorizationManager.IsAuthorized ? AuthorizationManager.authToken.Value : null;

            var userGeneralSettings = await DAL.SettingsManager.GetUserSettingsTaskAsync(token, md, token4Request);

            return userGeneralSettings;
        }
    }
}
