/*
 * Shows sport types in a list where each row has a check button, an icon, a name and an event
 * count, and keeps the checked ones as a list of ids held apart from the views. GetView binds each
 * row and puts the item's id in the button's Tag, so the shared click handler toggles that id and
 * raises ItemsSelectionChanged when it has subscribers. PeriodFilterKey chooses which event count
 * rows show, and SetCheckedItemIds restores checks against the current data. The nested
 * RecyclerListener clears row icons as rows leave the screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Core.BL;
using Android.Views;
using Android.Content;
using Android.Widget;
using Android.Views.Animations;
using Android.Graphics;
using Core;

namespace GUIAndroid.Screens
{
    public class SportTypesAdapter : BaseAdapter<SportType>
    {
        protected Dictionary<long, SportType> items;
        protected List<long> checkedItems;
        protected Activity context;
        /// <summary>
        /// Key into each sport type's EventsCountByPeriod. If it is null, empty or absent for a
        /// sport type, that row shows the total EventsCount instead; rows pick up a change only
        /// when they are rebound.
        /// </summary>
        public string PeriodFilterKey;

        public delegate void ItemsSelectionChangedHandler(object sender);
        public event ItemsSelectionChangedHandler ItemsSelectionChanged;

        public SportTypesAdapter ( Activity context, Dictionary<long, SportType> items )
        {
            this.context = context;
            this.items = items;
            checkedItems = new List<long>( );
        }

        public void SetData(Dictionary<long, SportType> items)
        {
            this.items = items;
            checkedItems = checkedItems.Intersect(items.Keys).ToList();
        }

        public void SelectAllItems ( )
        {
            checkedItems = items.Keys.ToList( );
        }

        public void DeselectAllItems ( )
        {
            checkedItems.Clear( );
        }

        public long[] GetCheckedItemIds()
        {
            return checkedItems.ToArray();
        }

        public void SetCheckedItemIds(long[] ids)
        {
            checkedItems.Clear();
            // Only ids present in the current data are kept, and duplicates drop out. For example,
            // ids {4,4,9} with keys {4,5} give {4}.
            checkedItems = ids.Intersect(items.Keys).ToList();
        }

        public override long GetItemId ( int position )
        {
            return items.ElementAt( position ).Value.Id;
        }

        public override SportType this[ int position ] 
        {
            get { return items.ElementAt( position ).Value; }
        }

        public override int Count
        {
            get { return items.Count; }
        }

        //Event handlers
        protected void OnItemCheckboxClicked ( object sender, EventArgs e )
        {
            var chbx = ( sender as ImageButton );
            var id = (long)chbx.Tag;

            chbx.Selected = !chbx.Selected;

            if ( chbx.Selected )
            {
                if ( !checkedItems.Contains( id ) )
                {
                    checkedItems.Add( id );
                }
            }
            else
            {
                if ( checkedItems.Contains( id ) )
                {
                    checkedItems.Remove( id );
                }
            }

            if ( ItemsSelectionChanged != null ) ItemsSelectionChanged( this );
        }

        public override View GetView ( int position, View convertView, ViewGroup parent )
        {
            var sportType = items.ElementAt(position).Value;
            var view = convertView;

            if ( view == null )
            {
                view = context.LayoutInflater.Inflate( Resource.Layout.SportFilterItemLayout, null );

                var chbx = view.FindViewById<ImageButton>( Resource.Id.chbx );
                // Attached only on inflation, since recycled views keep their handler and
                // attaching it again would toggle twice per click.
                chbx.Click += OnItemCheckboxClicked;
            }

            using ( var ico = view.FindViewById<ImageView>( Resource.Id.ico ) )
            {
                // Looks up a drawable by name, so Id 7 gives Sport_7. GetIdentifier returns 0 when
                // no such drawable exists, which selects the generic icon.
                int resID = context.Resources.GetIdentifier(string.Format("Sport_{0}", sportType.Id), "drawable", context.PackageName);
                if (resID > 0)
                {
                    ico.SetImageResource(resID);
                }
                else
                {
                    ico.SetImageResource(Resource.Drawable.Sport_Undefined);
                }

                if (SportTypeColors.Color.ContainsKey(sportType.Id))
                {
                    // The stored colour value is written as uppercase hex without leading zeros
                    // and prefixed with #, so ParseColor accepts it only when that gives six or
                    // eight digits. Ids with no entry get a fixed default colour.
                    ico.SetBackgroundColor(Color.ParseColor("#" + SportTypeColors.Color[sportType.Id].ToString("X")));
                }
                else
                {
                    ico.SetBackgroundColor(Color.ParseColor("#228B22"));
                }
            }
            
            var checkbox = view.FindViewById<ImageButton>( Resource.Id.chbx );
            // Set on every bind because a recycled row still carries the id and check state of the
            // item it showed before.
            checkbox.Tag = (Java.Lang.Object)sportType.Id;
            checkbox.Selected = checkedItems.Contains(sportType.Id);

            var eventsCount = view.FindViewById<TextView>(Resource.Id.tv_count);
            if (string.IsNullOrEmpty(PeriodFilterKey) || !sportType.EventsCountByPeriod.ContainsKey(PeriodFilterKey))
            {
                eventsCount.Text = sportType.EventsCount.ToString();
            }
            else
            {
                eventsCount.Text = sportType.EventsCountByPeriod[PeriodFilterKey].ToString();
            }

            view.FindViewById<TextView>(Resource.Id.tv_title).SetText(sportType.Name, TextView.BufferType.Normal);
           
            // Alternates shading by position: rows 0 and 2 get EventItem and row 1 gets
            // EventItem_darker. The button gets the same background so it blends with its row.
            if (position % 2 == 0)
            {
                view.SetBackgroundResource(Resource.Drawable.EventItem);
                checkbox.SetBackgroundResource(Resource.Drawable.EventItem);
            }
            else
            {
                view.SetBackgroundResource(Resource.Drawable.EventItem_darker);
                checkbox.SetBackgroundResource(Resource.Drawable.EventItem_darker);
            }

            return view;
        }

        public override bool HasStableIds
        {
            get { return true; }
        }

        /// <summary>
        /// When a row view moves to the list's scrap heap, its icon image is cleared, and GetView
        /// sets a new one when the view is reused. The null check covers views with no ico child.
        /// </summary>
        public class RecyclerListener : Java.Lang.Object, AbsListView.IRecyclerListener
        {
            public RecyclerListener()
            {

            }

            public void OnMovedToScrapHeap(View view)
            {
                using (var icon = view.FindViewById<ImageView>(Resource.Id.ico))
                {
                    if (icon != null)
                    {
                        icon.SetImageBitmap(null);
                    }
                }
            }
        }
    }
}
