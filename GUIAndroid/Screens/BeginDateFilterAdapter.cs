/*
 * Supplies the rows of a single-choice begin-date filter list. Each row shows one caption and a
 * radio button that is checked only when the row's position equals the default index given at
 * construction. A row reuses convertView when one is passed and inflates the item layout
 * otherwise. Item ids are the positions themselves.
 */
using System;
using System.Linq;
using Android.Views;
using Android.Widget;
using Android.App;

namespace GUIAndroid.Screens
{
    /// <summary>
    /// Represents class for set values to filter by begin date - "by 3 days", "by week", "by 2 weeks" etc.
    /// </summary>
    public class BeginDateFilterAdapter : BaseAdapter<String>
    {
        protected String[] _items;
        protected Activity _context;
        /// <summary>
        /// Compared with the int position in GetView, so a value outside 0..Count-1 leaves every
        /// radio button unchecked.
        /// </summary>
        protected long _default;

        public BeginDateFilterAdapter(Activity context, String[] items, long defaultItem)
        {
            this._context = context;
            this._items = items;
            this._default = defaultItem;
        }

        public override Android.Views.View GetView(int position, Android.Views.View convertView, ViewGroup parent)
        {
            String item = _items[position];
            View view = convertView;
            if (view == null) // no view to re-use, create new
            {
                view = _context.LayoutInflater.Inflate(Resource.Layout.CommonSearchDateFilterItemLayout, null);
            }
            (view.FindViewById<RadioButton>(Resource.Id.rbFilter)).Checked = position == _default;
            view.FindViewById<TextView>(Resource.Id.tvFilterName).SetText(item, TextView.BufferType.Normal);

            // Even positions (0, 2, ...) get the plain selector and odd ones the grey selector,
            // which gives striped rows.
            if (position % 2 == 0)
                view.SetBackgroundResource(Resource.Drawable.gridlistitemselector);
            else
                view.SetBackgroundResource(Resource.Drawable.gridlistitemselector_grey);

            return view;
        }

        public override long GetItemId(int position)
        {
            // The id equals the position, so a click id can be used directly as an index into
            // _items.
            return position;
        }

        public override string this[int position] { get { return _items[position]; } }

        public override int Count { get { return _items.Count(); } }
    }
}
