/*
 * Callback contract that receives the selected championships' ids as an array.
 */
namespace GUIAndroid.Screens
{
	public interface IChampionshipSelectionListener
	{
		void ChampionshipSelected (long[] championships_ids);
	}
}
