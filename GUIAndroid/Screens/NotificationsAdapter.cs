/*
 * A list adapter that shows each notification in an inflated row with a date, a title, a message
 * rendered from HTML and a read button. Rows are recycled, so the button's click handler is
 * attached only when a row is inflated. On every GetView the button's Tag is set to the current
 * item's Id. A click then raises ItemReaded with whatever Id the tag holds at that moment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Text.Format;
using Android.Views;
using Android.Widget;
using Core.BL;
using Notification = Core.BL.Notification;
using Java.Interop;

namespace GUIAndroid.Screens
{
    public class NotificationsAdapter : BaseAdapter<Notification>
    {
        public delegate void ItemReadedEventHandler(object sender, long id);
        /// <summary>
        /// Starts as an empty handler so the event can be raised without checking for subscribers.
        /// </summary>
        public event ItemReadedEventHandler ItemReaded = (a, id) => {};

        /// <summary>
        /// Count and the indexer go through LINQ, which can walk the whole sequence on each call if
        /// it is not a list or collection.
        /// </summary>
        private IEnumerable<Notification> _items;
        private Activity _context;

        public NotificationsAdapter(Activity context, IEnumerable<Notification> items)
        {
            _context = context;
            _items = items;
        }

        public override long GetItemId(int position)
        {
            return _items.ElementAt(position).Id;
        }

        public override Notification this[int position]
        {
            get { return _items.ElementAt(position); }
        }

        public override int Count
        {
            get { return _items.Count(); }
        }

        public override View GetView(int position, View view, ViewGroup parent)
        {
            var item = _items.ElementAt(position);
            Button button;

            // The handler is attached only on inflation; attaching it to recycled rows too would
            // stack handlers and raise ItemReaded several times per tap.
            if (view == null)
            {
                view = _context.LayoutInflater.Inflate(Resource.Layout.notification, null);
                button = view.FindViewById<Button>(Resource.Id.readedButton);
                button.Click += ReadedButton_Click;
            }
            else
                button = view.FindViewById<Button>(Resource.Id.readedButton);

            // The long is stored as a Java object, and the (long) cast in ReadedButton_Click
            // converts it back.
            button.Tag = item.Id;

            // Day 5 and month 3 become "05" and "03", and the year is passed as a number, all
            // inserted into the dateTitle format string.
            view.FindViewById<TextView>(Resource.Id.date).Text = string.Format(_context.GetString(Resource.String.dateTitle), item.Timestamp.Day.ToString("00"), item.Timestamp.Month.ToString("00"), item.Timestamp.Year);
            view.FindViewById<TextView>(Resource.Id.title).Text = item.Title;
            view.FindViewById<TextView>(Resource.Id.message).TextFormatted = Android.Text.Html.FromHtml(item.Message);

            return view;
        }

        private void ReadedButton_Click(object sender, EventArgs e)
        {
            ItemReaded(sender, (long)(sender as Button).Tag);
        }
    }
}
