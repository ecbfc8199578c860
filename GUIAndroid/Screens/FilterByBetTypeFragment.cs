/*
 * Shows a list of groups with per-group counts and lets the user choose which groups to filter by.
 * The choice goes to the host activity through IFilterableByBetTypes. The groups map and the
 * initial selection arrive in the arguments bundle from NewInstance. OnCreateView rebuilds them
 * from saved state when there is any, otherwise from the arguments, and hands them to a
 * VisualGroupsAdapter that owns the checked ids. Tapping a row applies just that group at once, OK
 * applies every checked id, and Cancel reports cancellation, while menu items check or uncheck all
 * rows and are hidden while the activity's drawer is open.
 */
using System;
using System.Collections.Generic;

using Java.Interop;

using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Util;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V4.Content;

using Core.BL;
using Core.Utils;
using Android.Content.PM;

namespace GUIAndroid.Screens
{
	public class FilterByBetTypeFragment: Android.Support.V4.App.Fragment
	{
		protected const string EXTRA_ITEMS = "ITEMS";
		protected const string EXTRA_SELECTED = "SELECTED";

		private Android.Widget.ListView listView;
		private VisualGroupsAdapter itemsAdapter;        
        private Dictionary<VisualGroup, long> startItems;
		private Android.Widget.Button okButton;
		private Android.Widget.Button cancelButton;
		private IMenuItem simpleFilterItem;
		private IMenuItem advancedFilterItem;
		/// <summary>
		/// Holds the selection read when the view was created, so OnSaveInstanceState still has
		/// something to save if the adapter was never built.
		/// </summary>
		private long[] checkedItemsFromSavedState;

		public static FilterByBetTypeFragment NewInstance(Dictionary<VisualGroup, long> vGroups, long[] selectedItems)
		{
			var fragment = new FilterByBetTypeFragment 
			{
				Arguments = new Android.OS.Bundle()
			};
			// The groups map goes into the arguments bundle as serialized bytes, so VisualGroup
			// and its keys must survive Core.Serializer.BinarySerializeObject.
			fragment.Arguments.PutByteArray (EXTRA_ITEMS, Core.Serializer.BinarySerializeObject (vGroups));
			fragment.Arguments.PutLongArray (EXTRA_SELECTED,  selectedItems);
			return fragment;
		}

		public override void OnSaveInstanceState (Bundle outState)
		{
			base.OnSaveInstanceState (outState);
			outState.PutByteArray(EXTRA_ITEMS, Core.Serializer.BinarySerializeObject (startItems));
			// Prefers the adapter's live checks so boxes the user ticked survive a rotation;
			// before OnCreateView has run, the earlier selection is passed through unchanged.
			outState.PutLongArray(EXTRA_SELECTED, itemsAdapter != null ? itemsAdapter.GetCheckedItemIds () : checkedItemsFromSavedState);
		}

		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{			
			HasOptionsMenu = true;					
			var fragmentView = inflater.Inflate (Resource.Layout.FilterByBetTypeFragment, container, false);

			// Saved state takes priority over the arguments because it holds the selection as the
			// user left it, not the one the fragment was opened with.
			if (savedInstanceState != null)
			{
				startItems = Core.Serializer.BinaryDeserializeObject<Dictionary<VisualGroup, long>> (savedInstanceState.GetByteArray(EXTRA_ITEMS));
				checkedItemsFromSavedState = savedInstanceState.GetLongArray (EXTRA_SELECTED);				        
			}
			else
			{				
				startItems = Core.Serializer.BinaryDeserializeObject<Dictionary<VisualGroup, long>> (Arguments.GetByteArray(EXTRA_ITEMS));
				checkedItemsFromSavedState = Arguments.GetLongArray (EXTRA_SELECTED);				
			}

			itemsAdapter = new VisualGroupsAdapter (Activity, startItems);

			// SetCheckedItemIds drops any ids that are not present in the groups map.
			if (checkedItemsFromSavedState != null) 
			{					
				itemsAdapter.SetCheckedItemIds (checkedItemsFromSavedState);
			}
					
			listView = fragmentView.FindViewById<ListView> (Resource.Id.EventsListView);
			listView.ItemClick += itemsList_ItemClick;
			listView.Adapter = itemsAdapter;
			okButton = fragmentView.FindViewById<Button> (Resource.Id.ManagePopupButtonYes);
			okButton.Click += okButton_Click;

			cancelButton = fragmentView.FindViewById<Button> (Resource.Id.ManagePopupButtonNo);
			cancelButton.Click += cancelButton_Click;

			return fragmentView;
		}

		private void itemsList_ItemClick(object sender, AdapterView.ItemClickEventArgs args)
		{
			// long.MinValue is the adapter's ALL_EVENTS_ID row, and choosing it reports an empty
			// array; any other row reports only its own id, so a tap on id 7 sends {7}.
			if (args.Id != long.MinValue)
				(Activity as IFilterableByBetTypes).OnFilterChanged(new long[] { args.Id });
			else
				(Activity as IFilterableByBetTypes).OnFilterChanged(new long[] { });
		}

		private void okButton_Click (object sender, EventArgs e)
		{
            (Activity as IFilterableByBetTypes).OnFilterChanged(itemsAdapter.GetCheckedItemIds());
		}

		private void cancelButton_Click (object sender, EventArgs e)
		{
            (Activity as IFilterableByBetTypes).OnFilterCanceled();
		}

		public override void OnCreateOptionsMenu (IMenu menu, MenuInflater inflater)
		{
			inflater.Inflate (Resource.Menu.MarksFilter, menu);
			advancedFilterItem = menu.FindItem (Resource.Id.ItemSelectAll);
			simpleFilterItem = menu.FindItem (Resource.Id.ItemDeselectAll);
			// The drawer callbacks replace whatever the activity held before and assume the
			// activity is a CommonFragmentScreen.
			if (Activity != null)
			{
				(Activity as CommonFragmentScreen).DrawerOpened = () =>
				{
					simpleFilterItem.SetVisible (false);
					advancedFilterItem.SetVisible (false);
				};
				(Activity as CommonFragmentScreen).DrawerClosed = () =>
				{
					simpleFilterItem.SetVisible (true);
					advancedFilterItem.SetVisible (true);
				};
			}
			base.OnCreateOptionsMenu (menu, inflater);
		}

		public override bool OnOptionsItemSelected (IMenuItem item)
		{			
			switch (item.ItemId) 
			{
				// NotifyDataSetChanged redraws the rows so each checkbox picks up the new checked
				// list.
				case Resource.Id.ItemSelectAll: 
					Core.Logging.Log("switch (item.ItemId) -> case Resource.Id.ItemSelectAll");
					itemsAdapter.SelectAllItems ();
					itemsAdapter.NotifyDataSetChanged ();
					return true;

				case Resource.Id.ItemDeselectAll: 
					Core.Logging.Log("switch (item.ItemId) -> case Resource.Id.ItemDeselectAll");
					itemsAdapter.DeselectAllItems ();
					itemsAdapter.NotifyDataSetChanged ();
					return true;

				default: 
					return base.OnOptionsItemSelected (item);
			}
		}

		public override void OnAttach(Context context)
		{
			base.OnAttach (context);
			// Fails as soon as the fragment attaches, because every click handler casts Activity
			// to IFilterableByBetTypes and calls it.
			if (!(context is IFilterableByBetTypes))
				throw new NotImplementedException ();
		}
	}
}
