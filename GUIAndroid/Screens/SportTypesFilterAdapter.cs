/*
 * Shows each sport type as a filter row with a toggle button, the sport's icon on its colour, and
 * its name. The item's id is put in the button's Tag and its selected state is read from
 * checkedItems, both inherited state of SportTypesAdapter together with items, context and the
 * click handler.
 */
using System;
using System.Collections.Generic;
using Android.Widget;
using Core.BL;
using Android.Graphics;
using Android.Views;
using System.Linq;

namespace GUIAndroid.Screens
{

    public class SportTypesFilterAdapter : SportTypesAdapter
    {
        public SportTypesFilterAdapter(Android.App.Activity context, Dictionary<long, SportType> items) : 
            base(context, items)
        {
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // The position is an index into the dictionary's enumeration order.
            KeyValuePair<long, SportType> sportTypePair = items.ElementAt(position);

            SportType item = sportTypePair.Value;

            View row = convertView;

            if (row == null)
            {
                row = context.LayoutInflater.Inflate(Resource.Layout.SportTypeCheckboxListItem, null);
            }

            var cb = row.FindViewById<ImageButton>(Resource.Id.post_checkable);
            // Tag and Selected are set on every bind so a recycled button always refers to the
            // item now shown.
            cb.Tag = item.Id;
            cb.Selected = checkedItems.Contains(item.Id);

            // The handler is attached only to newly inflated rows, so reused rows never gain a
            // second subscription.
            if (convertView == null)
                cb.Click += OnItemCheckboxClicked;

            var ic = row.FindViewById<ImageView>(Resource.Id.imageView1);
            try {
                {
                    long id = item.Id;
                    // The same lookup as the group rows: "sport_{id}" if it exists, the default
                    // icon when GetIdentifier returns 0.
                    int imgId = context.Resources.GetIdentifier( String.Format( "sport_{0}", id ), "drawable", context.PackageName);
                    if (imgId > 0)
                        ic.SetImageResource(imgId);
                    else
                        ic.SetImageResource(Resource.Drawable.defaultsport);

                    // Here the colour tints only the icon's background; the row keeps the
                    // alternating background set below.
                    if (SportTypeColors.Color.ContainsKey(id))
                        ic.SetBackgroundColor( Color.ParseColor("#" + SportTypeColors.Color[id].ToString("X6")) );
                    else
                        ic.SetBackgroundColor(Color.ParseColor("#2C444D") );
                }
            } finally
            {
                if (ic != null)
                    ic.Dispose();
            }

            row.FindViewById<TextView>(Resource.Id.textView1).SetText(item.Name, TextView.BufferType.Normal);
            
            // Even positions get the light background, odd ones the dark; the button gets the same
            // one so it blends into the row.
            if (position % 2 == 0)
            {
                row.SetBackgroundResource(Resource.Drawable.eventLightBG);
                cb.SetBackgroundResource(Resource.Drawable.eventLightBG);
            }
            else
            {
                row.SetBackgroundResource(Resource.Drawable.eventDarkBG);
                cb.SetBackgroundResource(Resource.Drawable.eventDarkBG);
            }

            return row;
        }

        /// <summary>
        /// Clears the icon of rows moved to the scrap heap, using this layout's image id.
        /// </summary>
        public class RecyclerListener : Java.Lang.Object, AbsListView.IRecyclerListener {
            public void OnMovedToScrapHeap( View view ) {
                var ic = view.FindViewById<ImageView>( Resource.Id.imageView1 );
                try {
                    if ( ic != null )
                        ic.SetImageBitmap( null );
                } finally {
                    if ( ic != null )
                        ic.Dispose();
                }
            }
        }
    }
}
