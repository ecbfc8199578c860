/*
 * Binds one event row, a child row of an expandable list, and turns its three image buttons into
 * toggles for the first, draw and second outcomes. Views are looked up once in the constructor,
 * and the click handlers are attached there. Each click flips the button's Selected state and
 * copies it into the matching flag of the bound totoBetItem. It then raises the matching event
 * with that item, so subscribers see the updated flag.
 */
using Android.Runtime;
using Android.Views;
using XamDroid.ExpandableRecyclerView;
using Core.BL;
using System;
using Android.Widget;

namespace GUIAndroid.Screens
{
    public class EventViewHolder : ChildViewHolder
    {
        /// <summary>
        /// Each event passes the clicked button as sender and the bound item as data.
        /// </summary>
        public event EventHandler<TotoBetItem> FirstClicked;
        public event EventHandler<TotoBetItem> DrawClicked;
        public event EventHandler<TotoBetItem> SecondClicked;

        public ImageButton First
        {
            get;
            private set;
        }

        public ImageButton Draw
        {
            get;
            private set;
        }

        public ImageButton Second
        {
            get;
            private set;
        }

        public TextView Number
        {
            get;
            private set;
        }

        public TextView Date
        {
            get;
            private set;
        }

        public TextView Name
        {
            get;
            private set;
        }

        public TextView FirstPercent
        {
            get;
            private set;
        }

        public TextView DrawPercent
        {
            get;
            private set;
        }

        public TextView SecondPercent
        {
            get;
            private set;
        }

        /// <summary>
        /// Binding code must set this before any button can be clicked, since each handler writes
        /// into it.
        /// </summary>
        public TotoBetItem totoBetItem;

        /// <summary>
        /// Handlers are attached only here, so a recycled holder keeps its subscriptions and
        /// rebinding only needs to replace totoBetItem.
        /// </summary>
        public EventViewHolder(View itemView) : base(itemView)
        {
            First = itemView.FindViewById<ImageButton>(Resource.Id.first);
            First.Click += OnFirstClicked;

            Draw = itemView.FindViewById<ImageButton>(Resource.Id.draw);
            Draw.Click += OnDrawClicked;

            Second = itemView.FindViewById<ImageButton>(Resource.Id.second);
            Second.Click += OnSecondClicked;

            Number = itemView.FindViewById<TextView>(Resource.Id.number);
            Date = itemView.FindViewById<TextView>(Resource.Id.date);
            Name = itemView.FindViewById<TextView>(Resource.Id.name);
            FirstPercent = itemView.FindViewById<TextView>(Resource.Id.first_percent);
            DrawPercent = itemView.FindViewById<TextView>(Resource.Id.draw_percent);
            SecondPercent = itemView.FindViewById<TextView>(Resource.Id.second_percent);
        }

        /// <summary>
        /// Example: clicking an unselected button makes it selected, sets IsFirstChecked to true,
        /// then raises FirstClicked, and a second click reverses both.
        /// </summary>
        protected void OnFirstClicked(object sender, EventArgs e)
        {
            var button = (ImageButton)sender;
            button.Selected = !button.Selected;
            totoBetItem.IsFirstChecked = button.Selected;
            // Raising is skipped when nobody has subscribed.
            if (FirstClicked != null)
                FirstClicked(sender, totoBetItem);
        }

        protected void OnDrawClicked(object sender, EventArgs e)
        {
            var button = (ImageButton)sender;
            button.Selected = !button.Selected;
            totoBetItem.IsDrawChecked = button.Selected;
            if (DrawClicked != null)
                DrawClicked(sender, totoBetItem);
        }

        protected void OnSecondClicked(object sender, EventArgs e)
        {
            var button = (ImageButton)sender;
            button.Selected = !button.Selected;
            totoBetItem.IsSecondChecked = button.Selected;
            if (SecondClicked != null)
                SecondClicked(sender, totoBetItem);
        }
    }
}
