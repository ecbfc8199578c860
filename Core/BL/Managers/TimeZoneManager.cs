/*
 * Keeps one application-wide selected UTC offset, chosen from a fixed list of whole- and half-hour
 * offsets built in the static constructor, and announces each change through
 * CurrentTimeZoneChanged. The selection can be set directly, by list index, from the machine's
 * base offset, or from the hours in ApiTimezone. Every change made by these paths goes through the
 * CurrentTimeZone setter and so raises the event. The entry at TIMEZONE_INDEX (+180 minutes) is
 * the default and the reference point for CurrentDayShift.
 */
namespace Core.BL.Managers
{
    using Core.DL;

    using Core.DAL;

    using System;

    using System.Linq;

    using System.Collections.Generic;

    using System.Threading;

    using System.Threading.Tasks;




    public static class TimeZoneManager
    {
        #region TimeZone Event

        /// <summary>
        /// Backing delegate behind the explicit event accessors, private so only this class can
        /// invoke it; null until a handler is added.
        /// </summary>
        private static EventHandler _CurrentTimeZoneChanged;

        public static event EventHandler CurrentTimeZoneChanged
        {
            add { _CurrentTimeZoneChanged += value; }
            remove { _CurrentTimeZoneChanged -= value; }
        }

        #endregion
        
        /// <summary>
        /// Result of a server time call; the error-only constructor leaves Date null.
        /// </summary>
        public class GetCurrentServerTimeEventArgs : BaseApiCallCompletedEventArgs
        {
            private DateTime? _date;

            public DateTime? Date { get { return _date; } set { _date = value; } }

            public GetCurrentServerTimeEventArgs(DateTime? Date, CallError error) : base(error)
            {
                this.Date = Date;
            }

            public GetCurrentServerTimeEventArgs(CallError error) : base(error)
            {
                Date = null;
            }
        }

        private static TimeZone _CurrentTimeZone;

        public static TimeZone CurrentTimeZone
        {
            get { return _CurrentTimeZone; }
            set
            {
                _CurrentTimeZone = value;
                // Raised with null sender and null args on every assignment, even when the same
                // zone is assigned again; during the static constructor no handler is attached
                // yet, so nothing is raised then.
                _CurrentTimeZoneChanged?.Invoke(null, null);
            }
        }
        private const int MINUTES_IN_HOUR = 60;

        private const int TIMEZONE_INDEX = 17;

        /// <summary>
        /// Offset in whole hours used by SetApiTimeZone; times 60 it must equal an entry's minutes,
        /// so 3 selects +180.
        /// </summary>
        public static long ApiTimezone = 3;

        public static List<TimeZone> TimeZonesList;

        static TimeZoneManager()
        {
            // Offsets in minutes, ascending from -720 to +720, so index 17 holds +180. No entry
            // has a description, so each Title ends with an empty part after the bar.
            TimeZonesList = new List<TimeZone>
                                {
                                    new TimeZone(-720),
                                    new TimeZone(-660),
                                    new TimeZone(-600),
                                    new TimeZone(-540),
                                    new TimeZone(-480),
                                    new TimeZone(-420),
                                    new TimeZone(-360),
                                    new TimeZone(-300),
                                    new TimeZone(-270),
                                    new TimeZone(-240),
                                    new TimeZone(-210),
                                    new TimeZone(-180),
                                    new TimeZone(-120),
                                    new TimeZone(-60),
                                    new TimeZone(0),
                                    new TimeZone(60),
                                    new TimeZone(120),
                                    new TimeZone(180),
                                    new TimeZone(210),
                                    new TimeZone(240),
                                    new TimeZone(270),
                                    new TimeZone(300),
                                    new TimeZone(360),
                                    new TimeZone(420),
                                    new TimeZone(480),
                                    new TimeZone(540),
                                    new TimeZone(600),
                                    new TimeZone(660),
                                    new TimeZone(720)
                                };
            ResetTimeZone();
        }

        public static void ResetTimeZone()
        {
            SetDefaultTimeZone();
        }

        public static void SetDefaultTimeZone()
        {
            CurrentTimeZone = TimeZonesList[TIMEZONE_INDEX];
        }

        public static int CurrentDayShift
        {
            get
            {
                // Compares list positions, not offsets: a zone earlier in the list than +180 gives
                // 1, a later one -1. An instance not in the list has index -1 and so gives 1.
                if (CurrentTimeZoneIndex == TIMEZONE_INDEX)
                {
                    return 0;
                }

                if (CurrentTimeZoneIndex < TIMEZONE_INDEX)
                {
                    return 1;
                }

                return -1;
            }
        }

        public static int CurrentTimeZoneIndex
        {
            // TimeZone does not override Equals, so IndexOf compares references and finds only
            // instances taken from TimeZonesList.
            get { return TimeZonesList.IndexOf(CurrentTimeZone); }
            set
            {
                // Out-of-range values are ignored silently, keeping the current zone and raising
                // no event.
                if (value >= 0 && value < TimeZonesList.Count)
                {
                    CurrentTimeZone = TimeZonesList[value];
                }
            }
        }

        public async static Task<GetCurrentServerTimeEventArgs> GetCurrentServerTimeTaskAsync(CancellationToken token)
        {
            // Forwards to the data-access class of the same name, passing the current language
            // with the token.
            return await global::Core.DAL.TimeZoneManager.GetCurrentServerTimeTaskAsync(token, LanguageMapper.CurrentLanguage);
        }

        public static void SetSystemTimeZone()
        {
            TimeZone currentTimeZone;

            try
            {
                // Drops cached zone data so TimeZoneInfo.Local reflects the machine's present
                // setting.
                TimeZoneInfo.ClearCachedData();

                // BaseUtcOffset excludes daylight saving, so a machine with a +120 base offset
                // matches the +120 entry even in summer.
                var delta = TimeZoneInfo.Local.BaseUtcOffset.TotalMinutes;

                currentTimeZone = TimeZonesList.Where(a => a.ZoneTotalMinutes == delta).FirstOrDefault();

                // An offset absent from the list, such as +330, keeps the previous selection; only
                // an exception falls back to the default.
                if (currentTimeZone != null)
                {
                    CurrentTimeZone = currentTimeZone;
                }
            }
            catch (Exception)
            {
                SetDefaultTimeZone();
            }
        }

        public static void SetApiTimeZone()
        {
            try
            {
                // ApiTimezone is in hours: 3 * 60 = 180 matches index 17. No match leaves the
                // selection unchanged.
                TimeZone currentTimeZone = TimeZonesList.Where(a => a.ZoneTotalMinutes == ApiTimezone * 60).FirstOrDefault();

                if (currentTimeZone != null)
                {
                    CurrentTimeZone = currentTimeZone;
                }
            }
            catch (Exception)
            {
                SetDefaultTimeZone();
            }
        }

        /// <summary>
        /// One offset entry; outside code cannot change its minutes or description after
        /// construction because their setters are protected.
        /// </summary>
        public class TimeZone
        {
            private int _ZoneTotalMinutes;

            public int ZoneTotalMinutes
            {
                get
                {
                    return _ZoneTotalMinutes;
                }
                protected set
                {
                    _ZoneTotalMinutes = value;
                }
            }

            private string _Description;

            public string Description
            {
                get
                {
                    return _Description;
                }
                protected set
                {
                    _Description = value;
                }
            }

            public double ZoneTotalHours
            {
                get
                {
                    // The division is between integers, so the fraction is dropped before
                    // rounding: -270 gives -4, not -4.5.
                    return Math.Round((double)(ZoneTotalMinutes / MINUTES_IN_HOUR));
                }
            }

            public TimeZone(int ZoneTotalMinutes, string Description = null)
            {
                this.ZoneTotalMinutes = ZoneTotalMinutes;
                this.Description = Description;
            }

            public string Title
            {
                get
                {
                    var hours = "";

                    // Only positive offsets get an explicit plus; negative ones carry their minus
                    // through h, and zero has no sign.
                    if (ZoneTotalMinutes > 0)
                    {
                        hours = "+";
                    }

                    var h = ZoneTotalMinutes / MINUTES_IN_HOUR;
                    // h truncates toward zero, so m is the absolute remainder: -270 gives h = -4
                    // and m = 30, rendered as GMT -04:30.
                    var m = Math.Abs(ZoneTotalMinutes -  h * MINUTES_IN_HOUR);

                    // With a null Description the last placeholder is empty, so 210 minutes
                    // renders as "GMT +03:30 | ".
                    return string.Format("GMT {0}{1:00}:{2:00} | {3}", hours, h, m, Description);
                }
            }

            public override string ToString()
            {
                return Title;
            }
        }
    }
}
