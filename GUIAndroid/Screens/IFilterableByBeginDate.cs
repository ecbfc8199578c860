/*
 * Filter contract: show string options with an int selection, then report a change or a cancel.
 */
namespace GUIAndroid.Screens
{
	public interface IFilterableByBeginDate
	{
		void OnFilterChanged (int filterCode);

		void OnFilterCanceled ();

		void ShowFilterRequested (string[] options, int selected);
	}
}
