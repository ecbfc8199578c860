/*
 * Filter contract: offer SportType options, then report the selected long values or a cancel.
 */
using Core.BL;

namespace GUIAndroid.Screens
{
	public interface IFilterableBySportTypes
	{
		void ShowFilterRequested (SportType[] options, long[] selected);

		void OnFilterChanged (long[] selected);

		void OnFilterCanceled ();
	}
}
