/*
 * Supplies list rows for a language chooser from a dictionary whose keys pick a flag drawable and
 * whose values give the label text. The row at a given position is the dictionary's entry at that
 * index in enumeration order, so row order follows the dictionary's own order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Widget;
using Android.Views;
using Core.BL;

namespace GUIAndroid.Screens
{
    public class LanguageAdapter : BaseAdapter
    {
        Activity context;
        string initial;
        /// <summary>
        /// The constructor replaces this empty dictionary with the one passed in, so the adapter
        /// shares that dictionary and sees later changes to it.
        /// </summary>
        Dictionary<string,string> items = new Dictionary<string, string> ();
        public LanguageAdapter(Activity context, Dictionary<string, string> items, string initial) 
            : base()
        {
            this.context    = context;
            this.initial    = initial;
            this.items      = items;
        }
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
        public override int Count
        {
            get { return items.Count; }
        }
        /// <summary>
        /// Rows carry no Java object, so callers work from the position and their own dictionary
        /// instead of calling this.
        /// </summary>
        public override Java.Lang.Object GetItem(int position)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The row id is the position itself, so ids are stable only while the dictionary's order
        /// stays the same.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView;
            // Recycled rows are reused and only newly created ones are inflated, so every field
            // below must be set on each call.
            if (view == null)
                view = context.LayoutInflater.Inflate(Resource.Layout.checkbox_list_item, null);
            view.FindViewById<TextView>(Resource.Id.label).Text = items.ElementAt(position).Value;
            var imageView = view.FindViewById<ImageView>(Resource.Id.check);
            // The drawable name is built from the key, so a key "en" looks up "img_lang_en"; a key
            // with no matching drawable gives 0.
            var res = context.Resources.GetIdentifier(string.Format("img_lang_{0}", items.ElementAt(position).Key), "drawable", context.PackageName);
            imageView.SetImageResource (res);
            return view;
        }
    }
}
