/*
 * Shows championships in a list with a check button per row, and keeps the checked ones as a list
 * of ids held apart from the views. GetView stores each item's id in the button's Tag, so the
 * shared click handler can toggle that id and raise ItemsSelectionChanged. SetData and the
 * select-all methods change the id list without redrawing rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Core.BL;
using Android.Views;
using Android.Widget;

namespace GUIAndroid.Screens
{
    public class ChampionshipsAdapter : BaseAdapter<Championship>
    {
        private Dictionary<long, Championship> items;
        /// <summary>
        /// Ids of checked championships, with no duplicates: the click handler checks Contains
        /// before adding, and the list is otherwise rebuilt from dictionary keys or an Intersect.
        /// </summary>
        private List<long> checkedItems;
        private Activity context;

        public delegate void ItemsSelectionChangedHandler(object sender);
        public event ItemsSelectionChangedHandler ItemsSelectionChanged;

        public ChampionshipsAdapter ( Activity context, Dictionary<long, Championship> items )
        {
            this.context = context;
            this.items = items;
            checkedItems = new List<long>( );
        }

        public void SetData(Dictionary<long, Championship> items)
        {
            this.items = items;
            // Keeps only the checks whose id is still a key in the new data. For example, checked
            // {1,2,3} with new keys {2,3,4} leaves {2,3}.
            checkedItems = checkedItems.Intersect(items.Keys).ToList();
        }

        public long[] GetCheckedItemIds()
        {
            return checkedItems.ToArray();
        }

        public void SelectAllItems ( )
        {
            checkedItems = items.Keys.ToList( );
        }

        public void DeselectAllItems ( )
        {
            checkedItems.Clear( );
        }

        public override long GetItemId ( int position )
        {
            // ElementAt walks the dictionary from its start on each call. The returned value is
            // the championship's own Id, which is what HasStableIds relies on.
            return items.ElementAt(position).Value.Id;
        }

        public override Championship this[ int position ] 
        {
            get { return items.ElementAt(position).Value; }
        }

        public override int Count
        {
            get { return items.Count; }
        }
        
        //Event handlers
        private void OnItemCheckboxClicked ( object sender, EventArgs e )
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

            ItemsSelectionChanged( this );
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var ChampionshipName = items.ElementAt(position).Value;
            var view = convertView;

            if (view == null)
            {
                view = context.LayoutInflater.Inflate(Resource.Layout.ChampionshipFilterItemLayout, null);

                var chbx = view.FindViewById<ImageButton>(Resource.Id.chbx);
                // The handler is attached only when a view is inflated. Recycled views keep it, so
                // attaching it on every bind would stack handlers and toggle twice per click.
                chbx.Click += OnItemCheckboxClicked;
            }

            var checkbox = view.FindViewById<ImageButton>(Resource.Id.chbx);
            // Tag and Selected are set on every bind because a recycled row still carries the id
            // and check state of the item it showed before.
            checkbox.Tag = (Java.Lang.Object)ChampionshipName.Id;
            checkbox.Selected = checkedItems.Contains(ChampionshipName.Id);

            view.FindViewById<TextView>(Resource.Id.tv_title).SetText(ChampionshipName.Name, TextView.BufferType.Normal);
            view.FindViewById<TextView>(Resource.Id.tv_count).SetText(ChampionshipName.EventsCount.ToString(), TextView.BufferType.Normal);

            return view;
        }

        public override bool HasStableIds
        {
            get { return true; }
        }
    }
}
