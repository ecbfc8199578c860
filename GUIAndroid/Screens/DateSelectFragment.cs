/*
 * Shows a one-month calendar and reports the date the user picks to the hosting activity through
 * IFilterableByDate. The dates and optional per-date item counts come in through the fragment's
 * Arguments and are written back into the saved-instance bundle. OnViewCreated reads them from the
 * saved state if there is one, or from Arguments if not. It then builds the picker's date window
 * and attaches handlers that move that window when the user changes month or year.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Support.V7.App;
using Android.Support.V4.App;
using Android.Content;
using MonoDroid.TimesSquare;
using Core.Utils;
using Core.Utils;

namespace GUIAndroid.Screens
{
    [Activity(Label = "", ConfigurationChanges = Android.Content.PM.ConfigChanges.KeyboardHidden | Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class DateSelectFragment : Android.Support.V4.App.Fragment
    {
        #region Fields

        /// <summary>
        /// Bundle keys shared by NewInstance, OnSaveInstanceState and OnViewCreated, so the same
        /// data can be read from either source.
        /// </summary>
        public const string EXTRA_INITIAL_DATE = "INITIAL_DATE";
        public const string EXTRA_MAX_DATE = "MAX_DATE";
        public const string EXTRA_ITEMS_DATES = "ITEMS_DATES";
        public const string EXTRA_ITEMS_COUNT = "ITEMS_COUNT";

        private CalendarPickerView mCalendarPicker;
        /// <summary>
        /// Maps a calendar date to the number of items on it; it is null unless both parallel
        /// arrays were supplied with equal lengths.
        /// </summary>
        public Dictionary<DateTime, long> itemsCount;
        private DateTime? maxDate = null;
        private DateTime initialDate;

        #endregion

        #region Methods

        /// <summary>
        /// The dates are stored as binary-serialized byte arrays, and OnViewCreated must
        /// deserialize them with the same Core.Serializer.
        /// </summary>
        public static DateSelectFragment NewInstance(DateTime initialDate, DateTime maxDate)
        {
            DateSelectFragment fragment = new DateSelectFragment();
            fragment.Arguments = new Bundle();
            fragment.Arguments.PutByteArray(EXTRA_INITIAL_DATE, Core.Serializer.BinarySerializeObject(initialDate));
            fragment.Arguments.PutByteArray(EXTRA_MAX_DATE, Core.Serializer.BinarySerializeObject(maxDate));
            

            return fragment;
        }

        /// <summary>
        /// The item arrays are parallel: items_dates[i] holds Unix timestamps and items_count[i]
        /// holds the count for that date.
        /// </summary>
        public static DateSelectFragment NewInstance(DateTime initial_date, DateTime max_date, long[] items_dates, int[] items_count)
        {
            var fragment = NewInstance(initial_date, max_date);

            fragment.Arguments.PutLongArray(EXTRA_ITEMS_DATES, items_dates);
            fragment.Arguments.PutIntArray(EXTRA_ITEMS_COUNT, items_count);

            return fragment;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.DateSelect, container, false);
        }

        /// <summary>
        /// Saves the current month and limit so that a recreated fragment reopens where the user
        /// left off rather than at the original argument values.
        /// </summary>
        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            outState.PutByteArray(EXTRA_INITIAL_DATE, Core.Serializer.BinarySerializeObject(initialDate));
            outState.PutByteArray(EXTRA_MAX_DATE, Core.Serializer.BinarySerializeObject(maxDate));

            if (this.itemsCount != null)
            {
                // Both projections enumerate the same dictionary without changes in between, so
                // index i in the date array matches index i in the count array.
                outState.PutLongArray(EXTRA_ITEMS_DATES, this.itemsCount.Select(x => Core.Utils.Utils.ConvertToUnixTimestamp(x.Key)).ToArray());
                // Each count is cast from long to int to fit the bundle's int array.
                outState.PutIntArray(EXTRA_ITEMS_COUNT, this.itemsCount.Select(x => (int)x.Value).ToArray());
            }
        }

        public override void OnViewCreated(Android.Views.View view, Android.OS.Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // Saved state takes priority over Arguments, because initialDate may have moved since
            // creation through month navigation or the dialog.
            if (savedInstanceState != null)
            {
                initialDate = Core.Serializer.BinaryDeserializeObject<DateTime>(savedInstanceState.GetByteArray(EXTRA_INITIAL_DATE));

                long[] itemsDates = savedInstanceState.GetLongArray(EXTRA_ITEMS_DATES);
                int[] itemsCount = savedInstanceState.GetIntArray(EXTRA_ITEMS_COUNT);

                if (itemsDates != null && itemsCount != null && itemsDates.Count() == itemsCount.Count())
                {
                    this.itemsCount = new Dictionary<DateTime, long>();

                    // Dictionary.Add throws if two timestamps convert to the same DateTime, so
                    // each timestamp must be unique.
                    for (int i = 0; i < itemsDates.Count(); i++)
                        this.itemsCount.Add(Core.Utils.Utils.ConvertFromUnixTimestamp(itemsDates[i]), (long)itemsCount[i]);
                }

                this.maxDate = Core.Serializer.BinaryDeserializeObject<DateTime>(savedInstanceState.GetByteArray(EXTRA_MAX_DATE));
            }
            else
            {
                initialDate = Core.Serializer.BinaryDeserializeObject<DateTime>(Arguments.GetByteArray(EXTRA_INITIAL_DATE));

                long[] itemsDates = Arguments.GetLongArray(EXTRA_ITEMS_DATES);
                int[] itemsCount = Arguments.GetIntArray(EXTRA_ITEMS_COUNT);

                if (itemsDates != null && itemsCount != null && itemsDates.Count() == itemsCount.Count())
                {
                    this.itemsCount = new Dictionary<DateTime, long>();

                    for (int i = 0; i < itemsDates.Count(); i++)
                        this.itemsCount.Add(Core.Utils.Utils.ConvertFromUnixTimestamp(itemsDates[i]), (long)itemsCount[i]);
                }

                this.maxDate = Core.Serializer.BinaryDeserializeObject<DateTime>(Arguments.GetByteArray(EXTRA_MAX_DATE));
            }
            
            mCalendarPicker = view.FindViewById<CalendarPickerView>(Resource.Id.calendar_view);

            mCalendarPicker.OnDateSelected += (a, d) =>
            {
                (Activity as IFilterableByDate).OnFilterChanged(d.SelectedDate);
            };
            // A tap on a date the picker rejects is still forwarded when it is no later than the
            // limit and either there are no counts or the date has one. If maxDate is null, the
            // lifted comparison is false and nothing is forwarded.
            mCalendarPicker.OnInvalidDateSelected += delegate (Object a, DateSelectedEventArgs d)
            {
                if (d.SelectedDate <= this.maxDate && (this.itemsCount == null || this.itemsCount.ContainsKey(d.SelectedDate)))
                    (Activity as IFilterableByDate).OnFilterChanged(d.SelectedDate); 
            }; 

            DateTime minDate = new DateTime(initialDate.Year, initialDate.Month, 1);
            // The window runs from the first of the month to DaysInMonth plus 7 days later. For a
            // 30-day month, day 1 plus 37 days gives the 8th of the following month. A maxDate
            // earlier than that end replaces it.
            DateTime maxDate = new DateTime(initialDate.Year, initialDate.Month, 1).AddDays(DateTime.DaysInMonth(initialDate.Year, initialDate.Month) + 7);

            if (this.maxDate != null)
            {
                if (this.maxDate.Value < maxDate)
                {
                    maxDate = this.maxDate.Value;
                }
            }

            mCalendarPicker.Init(minDate, maxDate, itemsCount).WithSelectedDate(initialDate);
            mCalendarPicker.OnTitleClicked += (Object, EventArgs) => {
                // The dialog opens on the month shown now, and Cancelable is false, so it closes
                // only through its own controls.
                var dialog = new MonthYearDialogFragment(this.GetString(Resource.String.select_date), initialDate);
                dialog.Cancelable = false;
                dialog.DateSelected += delegate(object sender, DateTime time) {
                    var lastDate = new DateTime(time.Year, time.Month, 1).AddDays(DateTime.DaysInMonth(time.Year, time.Month) + 7);

                    if (this.maxDate.HasValue)
                    {
                        if (this.maxDate.Value < lastDate)
                            lastDate = this.maxDate.Value;
                    }

                    // Storing the picked value keeps initialDate current for OnSaveInstanceState
                    // and for the next dialog. The new window starts at the picked date itself,
                    // not at the first of its month.
                    initialDate = time;
                    mCalendarPicker.Init(time, lastDate, itemsCount);
                };
                dialog.Show(Activity.SupportFragmentManager, "month_year_dialog");
            };
            // The direction applies one month forward or back to ActiveMonth, and the picker is
            // then rebuilt on the same window rule as the first Init.
            mCalendarPicker.OnMonthChanged += delegate(Object sender, CalendarPickerView.ChangeDirectionEnum direction) {
                var activeMonth = mCalendarPicker.ActiveMonth;

                if (direction == CalendarPickerView.ChangeDirectionEnum.Next)
                {
                    activeMonth = mCalendarPicker.ActiveMonth.AddMonths(1);
                }
                else
                {
                    activeMonth = mCalendarPicker.ActiveMonth.AddMonths(-1);
                }

                this.initialDate = activeMonth;

                var firstDate = new DateTime(activeMonth.Year, activeMonth.Month, 1);
                var lastDate = new DateTime(activeMonth.Year, activeMonth.Month, 1).AddDays(DateTime.DaysInMonth(activeMonth.Year, activeMonth.Month) + 7);
                if (this.maxDate != null)
                {
                    if (this.maxDate.Value < lastDate)
                        lastDate = this.maxDate.Value;
                }

                mCalendarPicker.Init(firstDate, lastDate, itemsCount);
            };
            // With no maxDate, every date is selectable. If maxDate is set and counts exist, only
            // dates with a count are selectable, whatever their position relative to maxDate.
            // Otherwise, dates up to maxDate are selectable.
            mCalendarPicker.OnDateSelectable += (date) => {
                if (!this.maxDate.HasValue)
                    return true;

                if(this.itemsCount != null)
                    return this.itemsCount.ContainsKey(date);

                return date <= this.maxDate;
            };
        }

        /// <summary>
        /// Checks the interface when the fragment attaches, so the casts in the event handlers
        /// above have a host that implements it; a host without it makes attachment throw.
        /// </summary>
        public override void OnAttach(Android.Content.Context context)
        {
            base.OnAttach(context);

            if (context is IFilterableByDate == false)
                throw new NotImplementedException("Parent activity doesn't implement IFilterableByDate interface");
        }

        #endregion
    }
}
