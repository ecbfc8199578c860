/*
 * A list adapter that shows the Name of each HelpdeskMessageGroup in the platform's built-in
 * single-text row, and reports each group's Id as its row id. The adapter keeps the list it was
 * given rather than copying it, so Count and the indexer read that same list on every call.
 */
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using Core.BL;
using Java.Interop;

namespace GUIAndroid.Screens
{
    public class HelpdeskGroupsAdapter : BaseAdapter<HelpdeskMessageGroup>
    {
        private List<HelpdeskMessageGroup> _items;
        private Activity _context;

        public HelpdeskGroupsAdapter(Activity context, List<HelpdeskMessageGroup> items)
        {
            _context = context;
            _items = items;
        }

        public override long GetItemId(int position)
        {
            // ElementAt on a List indexes it directly, so a position outside the list throws.
            return _items.ElementAt(position).Id;
        }

        public override HelpdeskMessageGroup this[int position]
        {
            get { return _items.ElementAt(position); }
        }
        public override View GetView(int position, View view, ViewGroup parent)
        {
            HelpdeskMessageGroup item = _items.ElementAt(position);
            // A recycled row is reused as it is, and a new row is inflated only when none is
            // passed in.
            if (view == null)
            {
                view = _context.LayoutInflater.Inflate(Android.Resource.Layout.SimpleListItem1, null);
            }
            view.FindViewById<TextView>(Android.Resource.Id.Text1).Text = item.Name;

            return view;
        }

        public override int Count
        {
            get { return this._items.Count; }
        }
    }
}
