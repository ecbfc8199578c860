/*
 * Holds the name label and icon of a championship row, the expandable parent level of the list,
 * found once in the row view.
 */
using Android.Runtime;
using Android.Views;
using XamDroid.ExpandableRecyclerView;
using Android.Widget;


namespace GUIAndroid.Screens
{
    public class ChampionshipViewHolder : ParentViewHolder
    {
        public TextView Name
        {
            get;
            private set;
        }

        public ImageView Icon
        {
            get;
            private set;
        }

        /// <summary>
        /// Lookups run once per holder, not on each bind.
        /// </summary>
        public ChampionshipViewHolder(View itemView) : base(itemView)
        {
            Name = itemView.FindViewById<TextView>(Resource.Id.name);
            Icon = itemView.FindViewById<ImageView>(Resource.Id.icon);
        }
    }
}
