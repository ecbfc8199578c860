/*
 * Displays championships and their events in an expandable list that can be narrowed by a search
 * text. GetChildView fills one reusable row per event from the championships dictionary inherited
 * from the base adapter, and the nested filter swaps that dictionary for the championships with a
 * matching event. The first filter pass saves the full dictionary in fltchampionships, and every
 * later pass searches that saved copy, so each new search text starts from the complete data.
 * Matches travel from PerformFiltering to PublishResults as Java objects and are rebuilt into a
 * dictionary keyed by Id before the list is told to refresh.
 */
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Core.BL;

namespace GUIAndroid.Screens
{
    public class OfflineBetsChampionshipsExpandableListAdapter : ChampionshipsExpandableListAdapter, IFilterable
    {
        /// <summary>
        /// Full unfiltered data, captured on the first filter pass. It is null until then, and
        /// PublishResults restores it when a pass yields no values.
        /// </summary>
        private Dictionary<long, Championship> fltchampionships;
        
        public OfflineBetsChampionshipsExpandableListAdapter(Context context, Dictionary<long, Championship> championships) : base(context, championships)
        {
            Filter = new SportEventFilter(this);
        }

        public Filter Filter { get; private set; }
        
        public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent)
        {
            // Group and child positions index the dictionaries in enumeration order, so they must
            // match the order the base adapter uses for groups.
            var group = championships.ElementAt(groupPosition);
            var gameEvent = group.Value.Events.ElementAt(childPosition).Value;

            // Recycled rows are reused as given, so every field below sets both its text and its
            // visibility to clear leftovers from the previous event.
            if (convertView == null)
                convertView = ((LayoutInflater)context.GetSystemService(Context.LayoutInflaterService)).Inflate(2130903222, null);

            var txv = convertView.FindViewById<TextView>(2131493266);
            txv.Text = string.Format("{0:HH:mm}", gameEvent.BeginTime);

            txv = convertView.FindViewById<TextView>(2131493427);
            txv.Text = string.Format("{0:dd.MM}", gameEvent.BeginTime);

            txv = convertView.FindViewById<TextView>(2131493332);
            // A blank Home falls back to the event Name, which suits events that have no home/away
            // pair.
            txv.Text = string.IsNullOrWhiteSpace(gameEvent.Home) ? gameEvent.Name : gameEvent.Home;

            txv = convertView.FindViewById<TextView>(2131493426);
            if (!string.IsNullOrWhiteSpace(gameEvent.Away))
            {
                txv.Text = gameEvent.Away;
                txv.Visibility = ViewStates.Visible;
            }
            else
            {
                txv.Visibility = ViewStates.Gone;
            }

            string description = null;
            var list = new List<string> { gameEvent.Comment, gameEvent.TvChannel };
            // Blank parts are dropped before joining. For example, Comment "Final" with a null
            // TvChannel gives "Final". If both are blank the result is "", and the view is hidden.
            description = string.Join(", ", list.Where(item => !string.IsNullOrWhiteSpace(item)));

            txv = convertView.FindViewById<TextView>(2131493148);
            if (!string.IsNullOrWhiteSpace(description))
            {
                txv.Text = description;
                txv.Visibility = ViewStates.Visible;
            }
            else
            {
                txv.Visibility = ViewStates.Gone;
            }

            txv = convertView.FindViewById<TextView>(2131493133);
            txv.Visibility = gameEvent.IsOdinarsOnly ? ViewStates.Visible : ViewStates.Gone;

            // Alternates the row background: child 0 gives (0+1)%2 = 1 and takes the else branch,
            // while child 1 gives 0 and takes the first.
            if ((childPosition + 1) % 2 == 0)
                convertView.SetBackgroundResource(2130837836);
            else
                convertView.SetBackgroundResource(2130837681);

            txv = convertView.FindViewById<TextView>(2131493328);

            // A zero or negative count hides the label. A count of 3 shows "+ 3".
            if (gameEvent.ExtrasCount <= 0)
                txv.Visibility = ViewStates.Gone;
            else
            {
                txv.Visibility = ViewStates.Visible;
                txv.Text = "+ " + gameEvent.ExtrasCount;
            }

            return convertView;
        }

        private class SportEventFilter : Filter
        {
            private readonly OfflineBetsChampionshipsExpandableListAdapter rcbListAdapter;
            
            public SportEventFilter(OfflineBetsChampionshipsExpandableListAdapter rcbListAdapter)
            {
                this.rcbListAdapter = rcbListAdapter;
            }
            protected override FilterResults PerformFiltering(Java.Lang.ICharSequence constraint)
            {
                var results = new FilterResults();
                var filteredChampionshipsList = new List<Championship>();

                if (rcbListAdapter.fltchampionships == null)
                {
                    rcbListAdapter.fltchampionships = rcbListAdapter.championships;
                }
               
                // A null constraint returns results whose Values is null, which makes
                // PublishResults restore the full saved dictionary.
                if (constraint == null)
                {
                    return results;
                }

                if (rcbListAdapter.fltchampionships != null)
                {
                    if (rcbListAdapter.fltchampionships.Any())
                    {
                        // The match is a case-insensitive substring test on event names. For
                        // example, "ars" matches "Arsenal - Chelsea". A matching championship is
                        // kept with all of its events, not only the matching ones.
                        filteredChampionshipsList.AddRange(from entry in rcbListAdapter.fltchampionships.Values
                                                           where entry.Events.Values.Where(item => item.Name.ToLower().Contains(constraint.ToString().ToLower())).Count() > 0
                                                           select entry);
                    }
                }
                
                results.Count = filteredChampionshipsList.Count;
                // Championships are wrapped as Java objects because FilterResults carries Java
                // values between the background filtering step and the UI-thread publish step.
                results.Values = Java.Lang.Object.FromArray(filteredChampionshipsList.Select(a => a.ToJavaObject()).ToArray());

                constraint.Dispose();

                return results;
            }
            protected override void PublishResults(Java.Lang.ICharSequence constraint, FilterResults results)
            {
                var championshipsList = results.Values;
                try
                {
                    // Rebuilds the dictionary keyed by each championship's Id. A null Values falls
                    // back to the saved full data.
                    rcbListAdapter.championships = championshipsList == null
                        ? rcbListAdapter.fltchampionships
                        : championshipsList.ToArray<Java.Lang.Object>().Select(a => a.ToNetObject<Championship>()).ToDictionary(a => a.Id);
                }
                finally
                {
                    if (championshipsList != null)
                    {
                        championshipsList.Dispose();
                    }
                }

                // Refreshes the list only after championships is replaced, so the views read the
                // new data.
                rcbListAdapter.NotifyDataSetChanged();

                if (constraint != null)
                    constraint.Dispose();
                results.Dispose();
            }           
        }
    }
}
