/*
 * Shared base for the cart list adapters. It keeps the item sequence and the activity, and answers
 * count, indexing and ids from that sequence. It also turns taps on a row's delete button into an
 * ItemDeleteRequested event carrying the button's tag as the item id.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Views;
using Android.Widget;

namespace GUIAndroid.Screens
{

    public abstract class CommonCartItemsAdapter<T> : BaseAdapter<T>
    {
        protected IEnumerable<T> items;
        protected Activity context;
        protected bool IsVIP;

        public delegate void DeleteItemEventHandler(object sender, string id);

        public event DeleteItemEventHandler ItemDeleteRequested;

        public CommonCartItemsAdapter(Activity context, IEnumerable<T> items)
        {
            this.context = context;
            this.items = items;
        }

        public void SetData(List<T> items)
        {
            // A null list becomes an empty one, so indexing keeps working after the swap.
            this.items = items ?? new List<T>();
        }

        public override long GetItemId(int position)
        {
            // The id is the item's hash code widened to long, so items with equal hash codes share
            // an id.
            return items.ElementAt(position).GetHashCode();
        }

        public override T this[int position] => items.ElementAt(position);

        public override int Count => items?.Count() ?? 0;

        public override abstract View GetView(int position, View convertView, ViewGroup parent);

        protected void OnDeleteButtonClicked(object sender, EventArgs e)
        {
            var button = (ImageButton)sender;
            // Copying the event to a local first means a subscriber that leaves after the null
            // check cannot cause a null call.
            var handler = ItemDeleteRequested;
            handler?.Invoke(this, (string)button?.Tag);
        }

        public override bool HasStableIds => true;
    }
}
