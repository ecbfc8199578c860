/*
 * Filter contract: request display from an initial and a max date, then report a date or a cancel.
 */
using System;

namespace GUIAndroid.Screens
{
	public interface IFilterableByDate
	{
		void ShowFilterRequested (DateTime initial_date, DateTime max_date);

		void OnFilterChanged (DateTime date);

		void OnFilterCanceled ();
	}
}
