/*
 * Reloads the live event values in response to several events. Each timer tick raises
 * autorefreshProgress and reloads once it passes dataAutorefreshInterval. Data-source updates,
 * user-data updates and left-fragment clicks reload at once.
 */
using System;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Core;
using Core.BL;
using static Core.Logging;
using XamDroid.ExpandableRecyclerView.RecyclerView;
using XamDroid.ExpandableRecyclerView.RecyclerView.Adapters;
using XamDroid.ExpandableRecyclerView.RecyclerView.Generic;

namespace GUIAndroid.Screens
{
	public partial class LiveBetsEventValuesFragment : LiveFragment
	{
		private async void refreshCurrentTimeTimer_Tick (object sender, EventArgs e)
		{
			autorefreshProgress += 1;

			// The counter still grows while hidden, so the first visible tick after a long absence
			// reloads at once.
			if (!isVisible) return;

			AdjustAutorefreshProgress();

			if (autorefreshProgress > dataAutorefreshInterval)
			{
				// Reset comes before the await, so ticks that arrive during the reload start
				// counting from zero.
				autorefreshProgress = 0;
				
				await refreshEvents();
			}
		}

		private async void OnDataSourceUpdated(object sender, EventArgs e)
		{
			await refreshEvents();
		}

		private async void OnUserDataUpdated(object sender, EventArgs e)
		{
			await refreshEvents();
		}

		private async void LeftFragment_Click(object sender, EventArgs e)
		{
			await refreshEvents();

			((SlidingMenuActivity)Activity).SetSupportProgressBarIndeterminate(true);
			((SlidingMenuActivity)Activity).SetSupportProgressBarIndeterminateVisibility(true);

			// The timer stops only after the awaited reload finishes.
			autorefreshTimer.Stop();
		}
	}
}
