/*
 * Supplies an Android list view with rows built from a dictionary of menu items, mapping each list
 * position to the dictionary entry at that position in enumeration order. Ids, items and row views
 * are all looked up through ElementAt, so they agree on that one ordering. The enum key, cast to
 * an integer, becomes the row id. Rows reuse a recycled view when one is passed in and otherwise
 * inflate the menu item layout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Support.Design.Widget;
using Android.Graphics.Drawables;
using Core.BL.Managers;
using Android.Graphics;
using Android.Content.Res;
using Android.Text;
using Android.Support.V4.Widget;
using Android.Support.V4.View;
using GUIAndroid;
using Android.Support.V7.App;
using Android.Support.V4.App;
using Android.Support.V7.Widget;
using Android.Text.Method;
using Android.Util;
using Android.Support.V4.Content;

namespace GUIAndroid.Screens
{
    public class MainMenuAdapter : BaseAdapter
    {

        private Activity context;

        private Dictionary<MenuItemId, IconMenuItem> items;
        
        public MainMenuAdapter(Activity context, Dictionary<MenuItemId, IconMenuItem> items)
        {
            this.context = context;
            this.items = items;
        }

        public override long GetItemId(int position)
        {
            // ElementAt walks the dictionary on each call, so lookup cost grows with position, and
            // a position past Count throws ArgumentOutOfRangeException.
            var item = items.ElementAt(position);

            // The id is the key's integer value, so a key whose value is 3 yields id 3;
            // HasStableIds returning true depends on this.
            return (int)item.Key;
        }

        public override Java.Lang.Object GetItem(int position)
        {
            var item = items.ElementAt(position);

            return item.Value.Title;
        }

        public override int Count
        {
            get { return items.Count;}
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {    
            var item = items.ElementAt(position);

            IconMenuItem text = item.Value;
            View view = convertView;
            
            if (view == null)  // ...inflate the layout
                view = context.LayoutInflater.Inflate(Resource.Layout.MainMenuItem, null);
            // Icon and title are set on every call, including for recycled views, so a reused row
            // never keeps the previous item's content.
            view.FindViewById<ImageView>(Resource.Id.ivIcon).SetImageResource(text.ImageResourceId);
            view.FindViewById<TextView>(Resource.Id.txtView).Text = text.Title;
            
            return view;
        }

        public override bool HasStableIds
        {
            get { return true; }
        }
    }
}
