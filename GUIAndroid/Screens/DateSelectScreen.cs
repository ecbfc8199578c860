/*
 * Shows a calendar for picking a single date and returns it to the caller as a Unix timestamp in
 * the "selectedDate" extra of an Ok result. The calendar opens on the month of the incoming date
 * and can be limited to a given list of dates and a latest selectable date. The view only spans
 * about one month at a time, so changing the month by swipe or by the month-year dialog
 * re-initialises it over a new window.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using System;
using System.Collections.Generic;
using System.Linq;
using Core.Utils;
using MonoDroid.TimesSquare;

namespace GUIAndroid.Screens
{
	[Activity(Label = "", ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
	public class DateSelectScreen : SlidingMenuActivity
	{
		/// <summary>
		/// The month currently shown; it drives the window passed to the calendar's Init calls.
		/// </summary>
		CalendarPickerView cpvCalendar;
		/// <summary>
		/// Maps each allowed date to its score group; stays null when no date list was passed.
		/// </summary>
		Dictionary<DateTime, long> dates;
		DateTime? maxSelectableDate;

		DateTime activeMonth;

		protected override void OnCreate(Bundle bundle)
		{
			var dateList = Intent.GetLongArrayExtra("dateList");
			var scoreGroupList = Intent.GetLongArrayExtra("scoreGroupList");
			base.OnCreate(bundle);

			SetContentView(2130903135);
			SetSlidingMenuView(Resource.Layout.DateSelectFormNew);
			CreateSlidingMenu(Resource.String.v2_activity_title);

			// With no incoming date, the calendar opens on today.
			var selectedDateLong = Intent.GetLongExtra("selectedDate", Utils.ConvertToUnixTimestamp(DateTime.Today));
			activeMonth = Utils.ConvertFromUnixTimestamp(selectedDateLong);
			if (dateList != null)
			{
				dates = new Dictionary<DateTime, long>();
				// The two arrays are read as parallel by index, so scoreGroupList must be at least
				// as long as dateList, and a repeated date makes Dictionary.Add throw.
				for (int i = 0; i < dateList.Count(); i++) dates.Add(Utils.ConvertFromUnixTimestamp(dateList[i]), scoreGroupList[i]);
			}
			var maxSelectableDateLong = Intent.GetLongExtra("maxSelectableDate", -1);
			// The -1 default means no upper limit was passed.
			if (maxSelectableDateLong > -1)
			{
				maxSelectableDate = Utils.ConvertFromUnixTimestamp(maxSelectableDateLong);
			}

			cpvCalendar = FindViewById<CalendarPickerView>(Resource.Id.calendar_picker_view);

			var monthBegin = new DateTime(activeMonth.Year, activeMonth.Month, 1); 

			// For March 2024, monthBegin is March 1, and adding 31 + 7 days gives an end of April
			// 8.
			var nextYear = monthBegin.AddDays(DateTime.DaysInMonth(activeMonth.Year, activeMonth.Month) + 7); // should get the last month
			if (maxSelectableDate.HasValue && maxSelectableDate < nextYear)
			{
				nextYear = maxSelectableDate.Value;
			}
			cpvCalendar
				.Init(monthBegin, nextYear, dates)
				.WithSelectedDate(activeMonth);

			cpvCalendar.OnDateSelected += (a, y) =>
			{
				var intent = new Intent(this, typeof(DateSelectScreen));
				intent.PutExtra("selectedDate", Utils.ConvertToUnixTimestamp(y.SelectedDate));
				SetResult(Android.App.Result.Ok, intent);
				Finish();
			};

			// A date the calendar rejects is still accepted when it is on or before the limit and,
			// if a date list exists, is in that list.
			cpvCalendar.OnInvalidDateSelected += (a, y) =>
			{
				var selection = y.SelectedDate;
				var endDate = maxSelectableDate;
				if (endDate.HasValue && (selection <= endDate.Value)
					&& (dateList == null || dateList.Contains(Utils.ConvertToUnixTimestamp(y.SelectedDate))))
				{
					var intent = new Intent(this, typeof(DateSelectScreen));
					intent.PutExtra("selectedDate", Utils.ConvertToUnixTimestamp(y.SelectedDate));
					SetResult(Android.App.Result.Ok, intent);
					Finish();
				}
			};

			
			cpvCalendar.OnTitleClicked += (a, y) =>
			{
				var monthYearChooser = new MonthYearDialogFragment(GetString(Resource.String.SelectDate), activeMonth) { Cancelable = false };
				monthYearChooser.DateSelected += SelectedDateChanged;
				monthYearChooser.Show(this.SupportFragmentManager, "MonthYearPicker");
			};
			// With no limit every date is selectable; with a limit, only listed dates, or every
			// date up to the limit when there is no list.
			cpvCalendar.OnDateSelectable += (date) => maxSelectableDate.HasValue == false || (dates != null ? dates.ContainsKey(date) : date <= maxSelectableDate.Value);
			cpvCalendar.OnMonthChanged += (a, y) =>
			{
				switch (y)
				{
					case CalendarPickerView.ChangeDirectionEnum.Left:
					// Any direction other than Right is treated as a move back of one month.
					default:
						var monthA = cpvCalendar.ActiveMonth;
						var monthB = monthA.AddMonths(-1);
						activeMonth = monthB;
						break;
					case CalendarPickerView.ChangeDirectionEnum.Right:
						var monthC = cpvCalendar.ActiveMonth;
						var monthD = monthC.AddMonths(1);
						activeMonth = monthD;
						break;
				}
				monthBegin = new DateTime(activeMonth.Year, activeMonth.Month, 1);
				nextYear = monthBegin.AddDays(DateTime.DaysInMonth(activeMonth.Year, activeMonth.Month) + 7); // should get the last month
				if (maxSelectableDate.HasValue && maxSelectableDate < nextYear)
				{
					nextYear = maxSelectableDate.Value;
				}
				cpvCalendar.Init(monthBegin, nextYear, dates);
			};
		}

		/// <summary>
		/// Callback from the month-year dialog; unlike the swipe path, the window starts at the
		/// chosen date itself, not at the first of its month.
		/// </summary>
		private void SelectedDateChanged(object o, DateTime y)
		{
			var monthBegin = new DateTime(y.Year, y.Month, 1);
			var nextYear = monthBegin.AddDays(DateTime.DaysInMonth(y.Year, y.Month) + 7); // should get the last month
			if (maxSelectableDate.HasValue && maxSelectableDate < nextYear)
			{
				nextYear = maxSelectableDate.Value;
			}

			activeMonth = y;
			cpvCalendar.Init(y, nextYear, dates);
		}
	}
}
