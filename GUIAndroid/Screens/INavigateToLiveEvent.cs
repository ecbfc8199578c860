/*
 * Contract for moving to a given SportEvent through a single NavigateTo method.
 */
using Core.BL;

namespace GUIAndroid.Screens
{
	public interface INavigateToLiveEvent
	{
		void NavigateTo (SportEvent sportEvent);
	}
}
