/*
 * Shows a dialog with two number pickers for choosing only a month and a year, seeded from the
 * date given to the constructor. The pickers are built in OnCreateDialog, and the month picker
 * wraps the year when it rolls past December or January. Pressing the positive button raises
 * DateSelected with the first day of the chosen month, while either button dismisses the dialog.
 */
using System;
using System.Collections.Generic;

using Android.OS;
using Android.Support.V4.App;
using Android.App;
using Android.Widget;
using Android.Views;
using Android.Content;

namespace GUIAndroid.Screens
{
    /// <summary>
    /// Конструктор выбора только года и только месяца для фрагмента диалога 
    /// </summary>
    public class MonthYearDialogFragment : Android.Support.V4.App.DialogFragment
    {
        private NumberPicker monthsPicker;
        private NumberPicker yearsPicker;
        private string title;
        private AlertDialog dialog;
        /// <summary>
        /// An empty delegate means the event can be invoked with no null check, even when nobody
        /// has subscribed.
        /// </summary>
        private EventHandler<DateTime> dateSelectedHandler = delegate { }; // пустой обработчик для подписки

        public event EventHandler<DateTime> DateSelected
        {
            add { dateSelectedHandler += value; }
            remove { dateSelectedHandler -= value; }
        }

        /// <summary>
        /// This is read only when the dialog is built, to set the pickers' starting values.
        /// </summary>
        private DateTime currentDate;

        public MonthYearDialogFragment (string title, DateTime initialDate)
        {
            this.title = title;
            this.currentDate = initialDate;
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            var alertDialogFragment = new AlertDialog.Builder(Activity)
                .SetTitle(title)
                .SetPositiveButton(GetString(Resource.String.fulltext_search_date_set), Okay)
                .SetNegativeButton(GetString(Resource.String.common_form_poker_tournaments_list_date_cancel), No);

            var view = ((Activity)Activity).LayoutInflater.Inflate(Resource.Layout.MonthYearChooser, null);

            yearsPicker = view.FindViewById<NumberPicker>(Resource.Id.yearsPicker);
            monthsPicker = view.FindViewById<NumberPicker>(Resource.Id.monthsPicker);
            // The year range is fixed at 1000 to 3000, so an initial date outside it does not fit
            // the picker.
            yearsPicker.MinValue = 1000;
            yearsPicker.MaxValue = 3000;

            monthsPicker.MinValue = 1;
            monthsPicker.MaxValue = 12;
            // Month names come from formatting the first day of each month with "MMMM" in the
            // current culture. The year 1970 serves only to build a valid date.
            var monthNames = new List<string>();
            for (int i = 1; i <= 12; i++) {
                DateTime date = new DateTime(1970, i, 1);
        
                string month = date.ToString("MMMM");

                monthNames.Add(month);
            }

            // The picker still holds the values 1 to 12, and these names are only what the user
            // sees, so index 0 shows as January.
            monthsPicker.SetDisplayedValues(monthNames.ToArray());

            // Both pickers are set only after their ranges are fixed, so the starting values fall
            // inside those ranges.
            yearsPicker.Value = currentDate.Year;
            monthsPicker.Value = currentDate.Month;

            monthsPicker.ValueChanged += MonthChangedHandler;

            alertDialogFragment.SetView(view);
            dialog = alertDialogFragment.Create();

            return dialog;
            
        }

        public override void OnResume()
        {
            base.OnResume();
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        private void Okay(object sender, DialogClickEventArgs e)
        {
            // The result is always the first day of the chosen month, e.g. month 3 and year 2024
            // give 1 March 2024. The handler runs before Dismiss.
            dateSelectedHandler(this, new DateTime(yearsPicker.Value, monthsPicker.Value, 1));
            Dismiss();
        }

        private void No(object sender, DialogClickEventArgs e)
        {
            Dismiss();
        }

        /// <summary>
        /// Wrapping from December to January raises the year by one, e.g. 12/2023 becomes 1/2024,
        /// and the reverse lowers it. Jumps between other months leave the year unchanged.
        /// </summary>
        private void MonthChangedHandler(object sender, NumberPicker.ValueChangeEventArgs e)
        {
            if (e.NewVal == 1 && e.OldVal == 12)
                yearsPicker.Value += 1;

            if (e.NewVal == 12 && e.OldVal == 1)
                yearsPicker.Value -= 1;
        }
    }
}
