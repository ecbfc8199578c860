/*
 * Presents a dictionary of sport types as an expandable list. Each sport type is a group, and its
 * championships are the children; each child row has a toggle button and an events count. The ids
 * of checked championships are kept in a list. Clicking a row's button updates that list and
 * raises ItemsSelectionChanged. SetData replaces the data, rebuilds the list of known championship
 * ids and drops selections that are no longer present. SelectAllItems works from that rebuilt
 * list, so it selects nothing until SetData has run. List positions are mapped to dictionary
 * entries with ElementAt, so the order shown is the dictionaries' enumeration order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Widget;
using Core.BL;
using XamDroid.ExpandableRecyclerView;
using Java.Lang;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Android.Views.Animations;
using Android.Support.V7.Widget;

namespace GUIAndroid.Screens
{
	public class SportTypesExpandableListAdapter : BaseExpandableListAdapter
	{
		public delegate void ItemsSelectionChangedHandler(object sender);

		public event ItemsSelectionChangedHandler ItemsSelectionChanged;

		protected Context context;

		/// <summary>
		/// Ids of the checked championships; GetChildView reads it to restore each button's state.
		/// </summary>
		private List<long> selectedItemIds;
        /// <summary>
        /// Every championship id across all sport types; only SetData fills it, and the constructor
        /// leaves it empty.
        /// </summary>
        private List<long> addedChampionshipIds;

		/// <summary>
		/// Dictionary where Key is SportTypeID, Value is SportType object
		/// </summary>
		protected Dictionary<long, SportType> items;

		/// <summary>
		/// When set and found in a championship's EventsCountByPeriod, the child row shows that
		/// period's count instead of the total EventsCount.
		/// </summary>
		public string PeriodFilterKey;

		public SportTypesExpandableListAdapter (Context context, Dictionary<long, SportType> sportTypes)
		{
			this.context = context;
			selectedItemIds = new List<long> ();
            addedChampionshipIds = new List<long>();
            this.items = sportTypes;
		}

		public void SetData(Dictionary<long, SportType> sportTypes)
		{
			this.items = sportTypes;
            addedChampionshipIds = new List<long>();
            foreach(var sportType in sportTypes.Values)
            {
                addedChampionshipIds.AddRange(sportType.Championships.Keys.ToList());
            }

            // Keeps only selections still present; for example, selected {5, 9} with new data
            // holding 5 and 7 leaves {5}.
            selectedItemIds = selectedItemIds.Intersect(addedChampionshipIds).ToList();
		}

		public void SelectAllItems()
		{
			selectedItemIds.Clear ();
            foreach(var item in addedChampionshipIds)
            {
                selectedItemIds.Add(item);
            }
		}

		public void DeselectAllItems()
		{
			selectedItemIds.Clear ();
		}

		public long[] GetCheckedItemIds()
		{
			return selectedItemIds.ToArray ();
		}

		/// <summary>
		/// Positions resolve through ElementAt on both dictionaries, which walks the entries on
		/// each call.
		/// </summary>
		public override Java.Lang.Object GetChild(int groupPosition, int childPosition)
		{
			var sportType = items.ElementAt (groupPosition);
			var championship = sportType.Value.Championships.ElementAt (childPosition);
			return championship.Value.Name;
		}

		public override long GetChildId(int groupPosition, int childPosition)
		{
			var sportType = items.ElementAt (groupPosition);
			var championship = sportType.Value.Championships.ElementAt (childPosition);
			return championship.Value.Id;

		}

		/// <summary>
		/// The row's Tag holds the championship id set in GetChildView, and the button's Selected
		/// flag serves as its checked state.
		/// </summary>
		private void ItemCheckedChangeHandler(object sender, EventArgs e)
		{
			ImageButton checkBox = (ImageButton)sender;
			long editItemId = (long)(checkBox as View).Tag;
			checkBox.Selected = !checkBox.Selected;

			if (checkBox.Selected)
			{
				if (!selectedItemIds.Contains (editItemId))
					selectedItemIds.Add (editItemId);
			}
			else 
			{
				if (selectedItemIds.Contains (editItemId))
					selectedItemIds.Remove (editItemId);
			}

			ItemsSelectionChanged (this);
		}

		public override Android.Views.View GetChildView(int groupPosition, int childPosition, bool isLastChild, Android.Views.View convertView, Android.Views.ViewGroup parent)
		{
			var sportType = items.ElementAt (groupPosition);
			var championship = sportType.Value.Championships.ElementAt (childPosition).Value;
			View view = convertView;
			ImageButton checkBox;

			if (view == null)
			{
				LayoutInflater inflater = (LayoutInflater)context.GetSystemService (Context.LayoutInflaterService);
				view = inflater.Inflate (Resource.Layout.ChampionshipsListRow, null);
				checkBox = view.FindViewById<ImageButton> (Resource.Id.checkbox);
				// The handler is attached only when a row is first inflated, so recycled rows
				// never get a second subscription.
				checkBox.Click += ItemCheckedChangeHandler;
			}
			else
			{
				checkBox = view.FindViewById<ImageButton> (Resource.Id.checkbox);
			}

			// Refreshed on every bind because a recycled row may have shown a different
			// championship.
			checkBox.Tag = championship.Id;

			TextView labelCount = view.FindViewById<TextView>(Resource.Id.childItemsCountLabel);

			if (!string.IsNullOrEmpty (PeriodFilterKey) && championship.EventsCountByPeriod.ContainsKey(PeriodFilterKey))
			{
				labelCount.Text = championship.EventsCountByPeriod [PeriodFilterKey].ToString ();
			}
			else
			{
				labelCount.Text = championship.EventsCount.ToString();
			}
			

			// Restored from the id list for the same reason, so reused rows don't keep a stale
			// checked state.
			checkBox.Selected = selectedItemIds.Contains (championship.Id);

			view.FindViewById<TextView> (Resource.Id.itemName).SetText(championship.Name, TextView.BufferType.Normal);

			// Alternates row colors by position within the group: children 0, 2, 4 get the even
			// background.
			if (childPosition % 2 == 0)
			{
				view.SetBackgroundResource(Resource.Drawable.ListEvenBackGroundColor);	
				checkBox.SetBackgroundResource(Resource.Drawable.ListEvenBackGroundColor);
			}
			else
			{
				view.SetBackgroundResource(Resource.Drawable.ListNewsOddBackGroundColor);
				checkBox.SetBackgroundResource(Resource.Drawable.ListNewsOddBackGroundColor);
			}
			return view;
		}

		public override int GetChildrenCount(int groupPosition)
		{
			var sportType = items.ElementAt (groupPosition);
			return sportType.Value.Championships.Count;
		}

		public override Java.Lang.Object GetGroup(int groupPosition)
		{
			var sportType = items.ElementAt (groupPosition);
			return sportType.Value.Name;
		}

		public override long GetGroupId(int groupPosition)
		{
			var sportType = items.ElementAt (groupPosition);
			return sportType.Value.Id;
		}

		public override View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent)
		{
			var item = items.ElementAt (groupPosition);
			var sportType = item.Value;
			if (convertView == null)
			{
				LayoutInflater inflater = (LayoutInflater)context.GetSystemService (Context.LayoutInflaterService);
				convertView = inflater.Inflate (Resource.Layout.SportTypesListRow, null);
			}
			if (SportTypeColors.Color.ContainsKey(sportType.Id))
			{
				// The stored number is written as uppercase hex; for example, 0x336699 becomes
				// "#336699".
				convertView.SetBackgroundColor(Color.ParseColor("#" + SportTypeColors.Color[sportType.Id].ToString("X")));
			} 
			else
			{
				// Sport types without an entry in SportTypeColors get a grey background.
				convertView.SetBackgroundColor(Color.ParseColor ("#cccccc"));
			}

			convertView.FindViewById<TextView> (Resource.Id.itemName).Text = sportType.Name;

			using (var imageView = convertView.FindViewById<ImageView> (Resource.Id.sportTypeImageView))
			{
				// For example, id 4 looks up the drawable named "SportType4"; GetIdentifier
				// returns 0 when none exists, which selects SportType0.
				var imageResourceIdFieldName = string.Format ("SportType{0}", sportType.Id);
				var imageResourceId = context.Resources.GetIdentifier (imageResourceIdFieldName, "drawable", context.PackageName);

				if (imageResourceId > 0)
					imageView.SetImageResource (imageResourceId);
				else
					imageView.SetImageResource (Resource.Drawable.SportType0);
			}
			return convertView;
		}

		public override bool IsChildSelectable(int groupPosition, int childPosition)
		{
			return true;
		}

		public override int GroupCount
		{
			get { return this.items.Count; }
		}

		/// <summary>
		/// Ids come from SportType.Id and Championship.Id, so they stay with their items across
		/// data changes.
		/// </summary>
		public override bool HasStableIds
		{
			get { return true; }
		}

		/// <summary>
		/// When a row goes to the scrap heap, clears the sport type image so it no longer holds its
		/// bitmap. Child rows lack that image view, so FindViewById returns null and they are
		/// skipped.
		/// </summary>
		public class RecyclerListener : Java.Lang.Object, AbsListView.IRecyclerListener
		{
			public void OnMovedToScrapHeap (Android.Views.View view)
			{
				using (var imageView = view.FindViewById<ImageView>(Resource.Id.sportTypeImageView))
				{
					if (imageView != null)
						imageView.SetImageBitmap(null);
				}
			}
		}
	}
}
