/*
 * Filter contract: offer VisualGroup-to-long options, then report the selected longs or a cancel.
 */
using System.Collections.Generic;
using Core.BL;

namespace GUIAndroid.Screens
{
	public interface IFilterableByBetTypes
	{
		void ShowFilterRequested (Dictionary<VisualGroup, long> options, long[] selected);

		void OnFilterChanged (long[] selected);

		void OnFilterCanceled ();
	}
}
