using Android.Content.PM;
using Core.BL.Lines.Lines;
using Core.BL.Lines.LinesManager;

namespace GUIAndroid.Screens
{
	/// <summary>
	/// A host of the bet screens that can show a quick bet dialog over them. While QuickBetFragment
	/// is open, a coefficient above the confirmation limit opens no second confirmation.
	/// </summary>
	[Android.App.Activity(Label = "", ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.KeyboardHidden | ConfigChanges.Orientation)]
	public class BetRootActivity : CommonFragmentScreen
	{
		public QuickBetDialogFragment QuickBetFragment { get; set; }

		/// <summary>
		/// The live line the next autorefresh follows: the one of the event refreshed last, or null
		/// while it is unknown.
		/// </summary>
		public Line AutoRefreshLine { get; private set; }

		public void GetLiveLineFortAutoRefresh(long eventId)
		{
			Line line;
			LineManager<Line>.GetInstance().TryGetInPlayLine(eventId, out line);
			AutoRefreshLine = line;
		}
	}
}
