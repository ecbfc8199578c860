/*
 * Reuses the championships adapter's data handling but makes every child row non-selectable, so
 * the list is display-only.
 */
using Core.BL;
using System.Collections.Generic;
using Android.Content;

namespace GUIAndroid.Screens
{
    public class LiveScoresExpandableListAdapter : ChampionshipsExpandableListAdapter
    {
        public LiveScoresExpandableListAdapter (Context context, Dictionary<long, Championship> championships) : base(context, championships)
		{
		}

        /// <summary>
        /// Returning false stops child rows from reacting to selection.
        /// </summary>
        public override bool IsChildSelectable(int groupPosition, int childPosition)
        {
            return false;
        }
    }
}
