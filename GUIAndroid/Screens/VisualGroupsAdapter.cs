/*
 * Backs a list of groups that starts with an all-events row and tracks which group ids are
 * checked. The constructor keys the groups by Id, adds the all-events entry first and the rest in
 * Order, and keeps each group's count alongside. Rows are looked up by position through ElementAt
 * over that map. Row checkboxes toggle ids in checkedItems and raise ItemsSelectionChanged, while
 * SelectAllItems, DeselectAllItems and SetCheckedItemIds replace the list wholesale and leave
 * redrawing to the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;

using Core;
using Core.BL;

namespace GUIAndroid.Screens
{
    public class VisualGroupsAdapter : BaseAdapter<VisualGroup>
    {
        public event ItemsSelectionChangedHandler ItemsSelectionChanged;
		
        /// <summary>
        /// Sentinel id for the all-events row, which shows no checkbox and no count.
        /// </summary>
        public const long ALL_EVENTS_ID = long.MinValue;

        protected Dictionary<long, VisualGroup> items;
        protected Dictionary<long, long> itemsCount;
        protected List<long> checkedItems;
        protected Activity context;

        public VisualGroupsAdapter(Activity context, Dictionary<VisualGroup, long> startItems)
            : base()
        {
            this.context = context;
            this.items = new Dictionary<long, VisualGroup>();
            this.itemsCount = new Dictionary<long, long>();

            this.items.Add(VisualGroupsAdapter.ALL_EVENTS_ID, new VisualGroup(VisualGroupsAdapter.ALL_EVENTS_ID, context.GetString (Resource.String.market_header_all), VisualGroupsAdapter.ALL_EVENTS_ID));
            // The all-events count is a placeholder: GetView hides the label for that row, so it
            // is never displayed.
            this.itemsCount.Add(VisualGroupsAdapter.ALL_EVENTS_ID, VisualGroupsAdapter.ALL_EVENTS_ID);
			            					
            // ToDictionary throws if two groups share an Id, and Add throws if a group uses
            // ALL_EVENTS_ID.
            foreach (var vGroup in startItems.Keys.OrderBy(x => x.Order).ToDictionary(x => x.Id))
            {           
                this.items.Add(vGroup.Key, vGroup.Value);
                this.itemsCount.Add(vGroup.Key, startItems[vGroup.Value]);
            }
            this.checkedItems = new List<long>();
        }

        public void SelectAllItems()
        {
            // Builds a new list of every group id except the all-events one; keys {MinValue, 3, 5}
            // give {3, 5}.
            this.checkedItems = this.items.Keys.Where(x => x != VisualGroupsAdapter.ALL_EVENTS_ID).ToList ();
        }

        public void DeselectAllItems()
        {
            this.checkedItems.Clear();
        }

		public long[] GetCheckedItemIds()
		{			
			return this.checkedItems.ToArray ();
		}

		public void SetCheckedItemIds(long[] ids)
		{
			this.checkedItems.Clear ();
			// Intersect keeps only ids that exist as rows and drops duplicates: ids {3, 9, 3}
			// checked against keys {MinValue, 3, 5} give {3}.
			this.checkedItems = ids.Intersect (this.items.Keys).ToList ();
		}

        public override long GetItemId(int position)
        {
            return this.items.ElementAt(position).Value.Id;
        }

        public override VisualGroup this[int position]
        {
            get
            {
                return this.items.ElementAt(position).Value;
            }
        }

        public override int Count
        {
            get
            {
                return this.items.Count;
            }
        }

		protected void  OnItemCheckboxClicked (object sender, EventArgs e)
		{            
			View checkBox = sender as ImageButton;
			// The item id comes from the button Tag set in GetView, because a recycled button can
			// serve any position.
			long item_id = (long)checkBox.Tag;
			checkBox.Selected = !checkBox.Selected;		
			if (checkBox.Selected) 
			{
				if (!this.checkedItems.Contains (item_id)) 
				{
                    this.checkedItems.Add(item_id);
                }
            }
			else
			{
                if (this.checkedItems.Contains(item_id))
                {
                    this.checkedItems.Remove(item_id);
                }
            }
            if (ItemsSelectionChanged != null) 
			{	
                ItemsSelectionChanged(this);
            }
		}
       
        public override View GetView(int position, View convertView, ViewGroup parent)
		{
            KeyValuePair<long, VisualGroup> pair = this.items.ElementAt(position);
			View rowView = convertView;
			ImageButton checkBoxButton;
			VisualGroup item = pair.Value;
				
			// The click handler is attached only when a row is first inflated, so recycled rows do
			// not pile up handlers.
			if (rowView == null) 
			{
				rowView = this.context.LayoutInflater.Inflate (Resource.Layout.onLiveEventsListItem, null);
				checkBoxButton = rowView.FindViewById<ImageButton> (Resource.Id.onLiveEventsListItemCheckBox);
				checkBoxButton.Click += OnItemCheckboxClicked;
			}
			else
			{
				checkBoxButton = rowView.FindViewById<ImageButton> (Resource.Id.onLiveEventsListItemCheckBox);
			}

			TextView label = rowView.FindViewById<TextView> (Resource.Id.onLiveEventsListItemLabel);
			// The all-events row hides both its checkbox and its count label; Invisible, unlike
			// Gone, keeps their space so the row lines up with the others.
			checkBoxButton.Visibility = item.Id != ALL_EVENTS_ID ? ViewStates.Visible : ViewStates.Invisible;
			label.Visibility = checkBoxButton.Visibility;
			rowView.FindViewById<TextView>(Resource.Id.onLiveEventsListItemText).SetText (item.Title, TextView.BufferType.Normal);
            
			if (checkBoxButton.Visibility == ViewStates.Visible) 
			{
				checkBoxButton.Tag = item.Id;
				checkBoxButton.Selected = this.checkedItems.Contains(item.Id);
				label.Text = itemsCount[item.Id].ToString ();
			}
            // Rows alternate backgrounds by position: position 0, the all-events row, uses
            // ListItemColor2 and position 1 uses ListItemColor1, and the checkbox background
            // matches its row.
            if (position % 2 == 0) 
			{
				rowView.SetBackgroundResource (Resource.Drawable.ListItemColor2);
            }
			else
			{
				rowView.SetBackgroundResource (Resource.Drawable.ListItemColor1);
			}
            
            checkBoxButton.SetBackgroundResource((position % 2 == 0) ? Resource.Drawable.ListItemColor2 : Resource.Drawable.ListItemColor1);
                       
            return rowView;
		}

        public override bool HasStableIds 
		{                       
      		get {
        		return true;
      		}
    	}

        public delegate void ItemsSelectionChangedHandler(object sender);
    }
}
