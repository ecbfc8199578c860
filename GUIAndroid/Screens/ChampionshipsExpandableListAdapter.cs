/*
 * Binds a dictionary of championships, each holding a dictionary of sport events, to a two-level
 * Android list: championships are the groups and their events are the children. Every getter turns
 * a list position into the entry at that index in the dictionary's enumeration order, so positions
 * follow whatever order the dictionaries enumerate in. Child rows show time, name, score and
 * intermediate scores, and flash values changed in the last six seconds. Group rows show the
 * sport's icon and colour, chosen from the parent sport's id. Helper types wrap .NET objects as
 * Java objects and unwrap them again.
 */
using System;
using System.Collections.Generic;
using Core.BL;
using Android.Widget;
using Android.Content;
using System.Linq;
using Android.Views;
using Android.Graphics;
using Android.Animation;
using Android.OS;
namespace GUIAndroid.Screens
{
    public class ChampionshipsExpandableListAdapter : BaseExpandableListAdapter
    {
        /// <summary>
        /// Used to reach the layout inflater, resources and package name while building rows.
        /// </summary>
        protected Context context;
        /// <summary>
        /// The adapter reads this dictionary by reference on every call, so edits to it show up at
        /// the next redraw.
        /// </summary>
        protected Dictionary<long, Championship> championships;

        public override int GroupCount
        {
            get { return championships.Count; }
        }

        /// <summary>
        /// True because the ids come from the Id of each championship and event, not from their
        /// positions.
        /// </summary>
        public override bool HasStableIds
        {
            get { return true; }
        }

        /// <summary>
        /// Swaps the whole data set by pointing the adapter at another dictionary; nothing is
        /// copied.
        /// </summary>
        public void SetData(Dictionary<long, Championship> championships)
        {
            this.championships = championships;
        }

        public ChampionshipsExpandableListAdapter(Context context, Dictionary<long, Championship> championships)
        {
            this.context = context;
            this.championships = championships;
        }

        /// <summary>
        /// Returns the event's name, not the event object itself.
        /// </summary>
        public override Java.Lang.Object GetChild(int groupPosition, int childPosition)
        {
            SportEvent sportEvent = championships.ElementAt(groupPosition).Value.Events.ElementAt(childPosition).Value;

            return sportEvent.Name;
        }

        public override long GetChildId(int groupPosition, int childPosition)
        {
            SportEvent sportEvent = championships.ElementAt(groupPosition).Value.Events.ElementAt(childPosition).Value;

            return sportEvent.Id;
        }


        public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent)
        {
            // Any score or intermediate score changed after this cut-off flashes; a change 4
            // seconds ago is inside the window, one 7 seconds ago is not.
            DateTime dtNow = DateTime.Now;
            DateTime dtPeriod = dtNow.AddSeconds(-6);

            KeyValuePair<long, Championship> champ = championships.ElementAt(groupPosition);
            KeyValuePair<long, SportEvent> eventPair = champ.Value.Events.ElementAt(childPosition);
            SportEvent sportEvent = eventPair.Value;

            // A recycled row is reused as is; every field is reassigned below so no values from
            // the previous event remain.
            if (convertView == null)
            {
                convertView = ((LayoutInflater)context.GetSystemService(Context.LayoutInflaterService)).Inflate(Resource.Layout.ExpandableListItem, null);
            }

            TextView TVtime = (TextView) convertView.FindViewById(Resource.Id.Time);
            // Hours and minutes are zero-padded, so 9:05 shows as "09:05".
            TVtime.Text = String.Format("{0}:{1}", sportEvent.BeginTime.Hour.ToString("D2"), sportEvent.BeginTime.Minute.ToString("D2"));

            TextView TVname = (TextView) convertView.FindViewById(Resource.Id.Name);
            TVname.Text = sportEvent.Name;

            TextView TVscores = (TextView) convertView.FindViewById(Resource.Id.Scores);
            TVscores.Text = sportEvent.Score;
            // The score view is enabled only while the event is Running, letting the layout style
            // finished or pending scores differently.
            TVscores.Enabled = sportEvent.Status == SportEvent.EventStatus.Running;

            if (sportEvent.ScoreModifyDate > dtPeriod)
            {
                // ObjectAnimator needs API level 11, so older devices show the new value without
                // flashing.
                if (Build.VERSION.SdkInt >= BuildVersionCodes.Honeycomb)
                {
                    // Fades from full to 0.35 alpha in 500 ms and, with 5 reversing repeats, runs
                    // 6 times over 3 seconds; the even number of runs ends back at alpha 1.
                    ObjectAnimator anim = ObjectAnimator.OfFloat(TVscores, "alpha", 1f, 0.35f);
                    anim.SetDuration(500);
                    anim.RepeatCount = 5;
                    anim.RepeatMode = ValueAnimatorRepeatMode.Reverse;
                    anim.Start();
                }
            }

            TextView TVmatchinfo = (TextView) convertView.FindViewById(Resource.Id.Matchinfo);
            TVmatchinfo.Enabled = sportEvent.Status == SportEvent.EventStatus.Running;
            // Gone rather than invisible, so the row takes no space for empty intermediate scores;
            // otherwise "6:4" is shown as "(6:4)".
            if (String.IsNullOrWhiteSpace(sportEvent.IntermediateScores))
            {
                TVmatchinfo.Visibility = ViewStates.Gone;
            }
            else
            {
                TVmatchinfo.Visibility = ViewStates.Visible;
                TVmatchinfo.Text = String.Format("({0})", sportEvent.IntermediateScores);

                if (sportEvent.IntermediateScoresModifyDate > dtPeriod)
                {
                    if (Build.VERSION.SdkInt >= BuildVersionCodes.Honeycomb)
                    {
                        ObjectAnimator anim = ObjectAnimator.OfFloat(TVmatchinfo, "alpha", 1f, 0.35f);
                        anim.SetDuration(500);
                        anim.RepeatCount = 5;
                        anim.RepeatMode = ValueAnimatorRepeatMode.Reverse;
                        anim.Start();
                    }
                }
            }

            // Child positions restart at 0 in each group, so every championship's first event gets
            // the light background.
            if (childPosition % 2 == 0)
                convertView.SetBackgroundResource(Resource.Drawable.eventLightBG);
            else
                convertView.SetBackgroundResource(Resource.Drawable.eventDarkBG);

            return convertView;
        }

        public override int GetChildrenCount(int groupPosition)
        {
            return championships.ElementAt(groupPosition).Value.Events.Count;
        }

        public override Java.Lang.Object GetGroup(int groupPosition)
        {
            return championships.ElementAt(groupPosition).Value.Name;
        }

        public override long GetGroupId(int groupPosition)
        {
            return championships.ElementAt(groupPosition).Value.Id;
        }

        public override View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent)
        {
            KeyValuePair<long, Championship> champ = championships.ElementAt(groupPosition);

            Championship item = champ.Value;
            if (convertView == null)
            {
                convertView = ((LayoutInflater)context.GetSystemService(Context.LayoutInflaterService)).Inflate(Resource.Layout.GroupList, null);
            }

            // The managed wrapper is disposed once the text is set; the Java view stays in the
            // row.
            var TVGNamesWrapper = convertView.FindViewById<TextView>(Resource.Id.GroupName);
            try {
                TVGNamesWrapper.SetText(item.Name, TextView.BufferType.Normal);
            } finally
            {
                if (TVGNamesWrapper != null)
                    TVGNamesWrapper.Dispose();
            }

            var ic = convertView.FindViewById<ImageView>(Resource.Id.SportImage);
            try {
            {
                long id = item.Parent.Id;
                // Looks up a drawable named after the parent sport's id, for example "sport_7" for
                // id 7; GetIdentifier returns 0 when there is none, which selects the default
                // icon.
                int imgId = context.Resources.GetIdentifier( String.Format( "sport_{0}", id ), "drawable", context.PackageName);
                if (imgId > 0)
                    ic.SetImageResource(imgId);
                else
                ic.SetImageResource(Resource.Drawable.defaultsport);

                // The stored colour value is formatted as six hex digits, so 255 becomes
                // "#0000FF"; sports with no entry get the fixed fallback colour.
                if (SportTypeColors.Color.ContainsKey(id))
                    convertView.SetBackgroundColor( Color.ParseColor("#" + SportTypeColors.Color[id].ToString("X6")) );
                else
                    convertView.SetBackgroundColor(Color.ParseColor("#2C444D") );
            }
            } finally
            {
                if (ic != null)
                    ic.Dispose();
            }

            return convertView;
        }

        public override Boolean IsChildSelectable(int groupPosition, int childPosition)
        {
            return true;
        }

        /// <summary>
        /// When set as a list's recycler listener, it clears the sport icon of each row moved to
        /// the scrap heap so the row no longer holds on to the bitmap.
        /// </summary>
        public class RecyclerListener : Java.Lang.Object, AbsListView.IRecyclerListener {
            public void OnMovedToScrapHeap( View view ) {
                var ic = view.FindViewById<ImageView>( Resource.Id.SportImage );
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

    /// <summary>
    /// Wraps any .NET object in a Java object so it can be passed where Android expects a
    /// Java.Lang.Object.
    /// </summary>
    public class JavaHolder : Java.Lang.Object
    {
        public readonly object Instance;

        public JavaHolder(object instance)
        {
            Instance = instance;
        }
    }

    public static class ObjectExtensions
    {
        /// <summary>
        /// Returns default for null, throws if the value is not a JavaHolder, and otherwise unwraps
        /// the instance and disposes the holder, so the Java object must not be used after this
        /// call.
        /// </summary>
        public static TObject ToNetObject<TObject>(this Java.Lang.Object value)
        {
            if (value == null)
                return default(TObject);

            if (!(value is JavaHolder))
                throw new InvalidOperationException("The value does not hold a .NET object.");

            try
            {
                var o = value as JavaHolder;
                return (TObject) o.Instance;
            }
            finally
            {
                value.Dispose();
            }
        }

        /// <summary>
        /// A null reference yields null, but value types are always wrapped, even their default: 0
        /// becomes a holder while a null string becomes null.
        /// </summary>
        public static Java.Lang.Object ToJavaObject<TObject>(this TObject value)
        {
            if (Equals(value, default(TObject)) && !typeof(TObject).IsValueType)
                return null;
            else
                return new JavaHolder(value);
        }
    }
}
