/*
 * Parent row holder for a city. It caches the name text view, found under the country_name id, so
 * the adapter can fill it when binding.
 */
using Android.Widget;
using Android.Views;
using XamDroid.ExpandableRecyclerView;
using Android.App;
using GUIAndroid.Screens;
using Com.HockeyApp;

namespace GUIAndroid.Adapters
{
    public class CityViewHolder : ParentViewHolder
    {
        public TextView Name { get; private set; }
        public CityViewHolder(View itemView) : base(itemView)
        {
            Name = itemView.FindViewById<TextView>(Resource.Id.country_name);
        }
    }

}
