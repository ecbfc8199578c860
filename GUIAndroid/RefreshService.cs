using Core.BL.Common;

namespace GUIAndroid
{
	/// <summary>
	/// Names the local broadcast actions that ask the screens to refresh an item.
	/// </summary>
	public static class RefreshService
	{
		public static string BuildCommandString(RefreshableItems item)
		{
			return "com.beltetra.full.refresh." + item;
		}
	}
}
