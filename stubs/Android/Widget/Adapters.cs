// Stand-in for the adapters and adapter views of Android.Widget (Mono.Android): BaseAdapter(<T>), ArrayAdapter(<T>),
// BaseExpandableListAdapter, Filter; AdapterView, ListView, Spinner, ExpandableListView. An adapter view
// asks its adapter for every item view (GetView, passing the old row as convertView) in a layout pass posted to
// the UI queue when the adapter is set or reports a data change, as Android lays out on its next frame.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Database;
using Android.Runtime;
using Android.StandIn;
using Android.Util;
using Android.Views;

namespace Android.Database
{
	public abstract class DataSetObserver : Java.Lang.Object
	{
		public virtual void OnChanged() { }
		public virtual void OnInvalidated() { }
	}
}

namespace Android.Widget
{
	public interface IAdapter : IJavaObject
	{
		int Count { get; }
		bool HasStableIds { get; }
		bool IsEmpty { get; }
		int ViewTypeCount { get; }
		Java.Lang.Object GetItem(int position);
		long GetItemId(int position);
		int GetItemViewType(int position);
		View GetView(int position, View convertView, ViewGroup parent);
		void RegisterDataSetObserver(DataSetObserver observer);
		void UnregisterDataSetObserver(DataSetObserver observer);
	}

	public interface IListAdapter : IAdapter
	{
		bool AreAllItemsEnabled();
		bool IsEnabled(int position);
	}

	public interface ISpinnerAdapter : IAdapter
	{
		View GetDropDownView(int position, View convertView, ViewGroup parent);
	}

	public interface IFilterable : IJavaObject
	{
		Filter Filter { get; }
	}

	public abstract class BaseAdapter : Java.Lang.Object, IListAdapter, ISpinnerAdapter
	{
		readonly List<DataSetObserver> observers = new List<DataSetObserver>();
		protected BaseAdapter() { }
		public abstract int Count { get; }
		public abstract Java.Lang.Object GetItem(int position);
		public abstract long GetItemId(int position);
		public abstract View GetView(int position, View convertView, ViewGroup parent);
		public virtual bool HasStableIds => false;
		public virtual bool IsEmpty => Count == 0;
		public virtual int ViewTypeCount => 1;
		public virtual int GetItemViewType(int position) => 0;
		public virtual bool AreAllItemsEnabled() => true;
		public virtual bool IsEnabled(int position) => true;
		public virtual View GetDropDownView(int position, View convertView, ViewGroup parent) => GetView(position, convertView, parent);
		public void RegisterDataSetObserver(DataSetObserver observer) => observers.Add(observer);
		public void UnregisterDataSetObserver(DataSetObserver observer) => observers.Remove(observer);
		public virtual void NotifyDataSetChanged()
		{
			foreach (var o in observers.ToList())
				o.OnChanged();
		}

		public virtual void NotifyDataSetInvalidated()
		{
			foreach (var o in observers.ToList())
				o.OnInvalidated();
		}
	}

	public abstract class BaseAdapter<T> : BaseAdapter
	{
		protected BaseAdapter() { }
		public abstract T this[int position] { get; }

		public override Java.Lang.Object GetItem(int position) => Java.Lang.Object.Box(this[position]);
	}

	public class ArrayAdapter : BaseAdapter, IFilterable
	{
		protected readonly Context context;
		protected readonly int resource;
		protected readonly int textViewResourceId;
		protected int dropDownResource;
		public ArrayAdapter(Context context, int resource, int textViewResourceId)
		{
			this.context = context;
			this.resource = resource;
			dropDownResource = resource;
			this.textViewResourceId = textViewResourceId;
		}

		internal virtual IList<object> Items => new object[0];
		public Context Context => context;
		public override int Count => Items.Count;
		public override Java.Lang.Object GetItem(int position) => Java.Lang.Object.Box(Items[position]);
		public override long GetItemId(int position) => position;
		/// <summary>
		/// This stub gives null here. Android's ArrayAdapter always returns a filter built over its
		/// items, so calling Filter.InvokeFilter on it fails here with a null reference.
		/// </summary>
		public virtual Filter Filter => null;
		public void SetDropDownViewResource(int resource) => dropDownResource = resource;
		public override View GetView(int position, View convertView, ViewGroup parent) => Bind(position, convertView, parent, resource);
		public override View GetDropDownView(int position, View convertView, ViewGroup parent) => Bind(position, convertView, parent, dropDownResource);

		View Bind(int position, View convertView, ViewGroup parent, int layout)
		{
			var view = convertView ?? LayoutInflater.From(context).Inflate(layout, parent, false);
			var text = textViewResourceId == 0 ? view as TextView : view.FindViewById<TextView>(textViewResourceId);
			if (text == null)
				throw new Java.Lang.IllegalStateException("ArrayAdapter requires the resource ID to be a TextView");
			var item = Items[position];
			text.Text = item is Java.Lang.ICharSequence cs ? cs.ToString() : item?.ToString();
			return view;
		}
	}

	public class ArrayAdapter<T> : ArrayAdapter
	{
		readonly List<T> items;
		public ArrayAdapter(Context context, int textViewResourceId) : base(context, textViewResourceId, 0)
		{
			items = new List<T>();
		}

		public ArrayAdapter(Context context, int textViewResourceId, T[] objects) : base(context, textViewResourceId, 0)
		{
			items = new List<T>(objects ?? new T[0]);
		}

		public ArrayAdapter(Context context, int textViewResourceId, IList<T> objects) : base(context, textViewResourceId, 0)
		{
			items = new List<T>(objects ?? new List<T>());
		}

		public ArrayAdapter(Context context, int resource, int textViewResourceId, IList<T> objects) : base(context, resource, textViewResourceId)
		{
			items = new List<T>(objects ?? new List<T>());
		}

		public ArrayAdapter(Context context, int resource, int textViewResourceId, T[] objects) : base(context, resource, textViewResourceId)
		{
			items = new List<T>(objects ?? new T[0]);
		}

		internal override IList<object> Items => items.Cast<object>().ToList();
		public override int Count => items.Count;
		public new T GetItem(int position) => items[position];
		public void Add(T item)
		{
			items.Add(item);
			NotifyDataSetChanged();
		}

		public void Remove(T item)
		{
			items.Remove(item);
			NotifyDataSetChanged();
		}

		public void Clear()
		{
			items.Clear();
			NotifyDataSetChanged();
		}
	}

	public interface IExpandableListAdapter : IJavaObject
	{
		int GroupCount { get; }
		bool HasStableIds { get; }
		bool IsEmpty { get; }
		bool AreAllItemsEnabled();
		Java.Lang.Object GetChild(int groupPosition, int childPosition);
		long GetChildId(int groupPosition, int childPosition);
		int GetChildrenCount(int groupPosition);
		View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent);
		Java.Lang.Object GetGroup(int groupPosition);
		long GetGroupId(int groupPosition);
		View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent);
		bool IsChildSelectable(int groupPosition, int childPosition);
		void OnGroupCollapsed(int groupPosition);
		void OnGroupExpanded(int groupPosition);
		void RegisterDataSetObserver(DataSetObserver observer);
		void UnregisterDataSetObserver(DataSetObserver observer);
	}

	public abstract class BaseExpandableListAdapter : Java.Lang.Object, IExpandableListAdapter
	{
		readonly List<DataSetObserver> observers = new List<DataSetObserver>();
		protected BaseExpandableListAdapter() { }
		public abstract int GroupCount { get; }
		public abstract bool HasStableIds { get; }
		public abstract Java.Lang.Object GetChild(int groupPosition, int childPosition);
		public abstract long GetChildId(int groupPosition, int childPosition);
		public abstract int GetChildrenCount(int groupPosition);
		public abstract View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent);
		public abstract Java.Lang.Object GetGroup(int groupPosition);
		public abstract long GetGroupId(int groupPosition);
		public abstract View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent);
		public abstract bool IsChildSelectable(int groupPosition, int childPosition);
		public virtual bool IsEmpty => GroupCount == 0;
		public virtual bool AreAllItemsEnabled() => true;
		public virtual void OnGroupCollapsed(int groupPosition) { }
		public virtual void OnGroupExpanded(int groupPosition) { }
		public void RegisterDataSetObserver(DataSetObserver observer) => observers.Add(observer);
		public void UnregisterDataSetObserver(DataSetObserver observer) => observers.Remove(observer);
		public virtual void NotifyDataSetChanged()
		{
			foreach (var o in observers.ToList())
				o.OnChanged();
		}

		public virtual void NotifyDataSetInvalidated()
		{
			foreach (var o in observers.ToList())
				o.OnInvalidated();
		}
	}

	public abstract class Filter : Java.Lang.Object
	{
		public class FilterResults : Java.Lang.Object
		{
			public int Count;
			public Java.Lang.Object Values;
		}

		protected abstract FilterResults PerformFiltering(Java.Lang.ICharSequence constraint);
		protected abstract void PublishResults(Java.Lang.ICharSequence constraint, FilterResults results);

		/// <summary>Filters on a worker thread and publishes the results on the UI thread, as Android does.</summary>
		public void InvokeFilter(Java.Lang.ICharSequence constraint)
		{
			System.Threading.Tasks.Task.Run(() =>
			{
				var results = PerformFiltering(constraint);
				UiThread.Post(() => PublishResults(constraint, results));
			});
		}

		public void InvokeFilter(string constraint) => InvokeFilter(constraint == null ? null : new Java.Lang.String(constraint));
	}

	public enum ScrollState
	{
		Idle = 0,
		TouchScroll = 1,
		Fling = 2,
	}

	public enum ChoiceMode
	{
		None = 0,
		Single = 1,
		Multiple = 2,
	}

	/// <summary>A view that shows the items of an adapter as its children.</summary>
	public abstract class AdapterView(Context context) : ViewGroup(context)
	{
		public class ItemClickEventArgs : EventArgs
		{
			public ItemClickEventArgs(AdapterView parent, View view, int position, long id)
			{
				Parent = parent;
				View = view;
				Position = position;
				Id = id;
			}

			public AdapterView Parent { get; }
			public View View { get; }
			public int Position { get; }
			public long Id { get; }
		}

		public class ItemSelectedEventArgs : ItemClickEventArgs
		{
			public ItemSelectedEventArgs(AdapterView parent, View view, int position, long id) : base(parent, view, position, id) { }
		}

		public class NothingSelectedEventArgs : EventArgs
		{
			public NothingSelectedEventArgs(AdapterView parent)
			{
				Parent = parent;
			}

			public AdapterView Parent { get; }
		}

		sealed class Observer : DataSetObserver
		{
			readonly AdapterView owner;
			public Observer(AdapterView owner)
			{
				this.owner = owner;
			}

			public override void OnChanged() => owner.RequestLayoutPass();
			public override void OnInvalidated() => owner.RequestLayoutPass();
		}

		bool layoutPending;
		DataSetObserver observer;

		public event EventHandler<ItemClickEventArgs> ItemClick;
		public event EventHandler<ItemSelectedEventArgs> ItemSelected;
		public event EventHandler<NothingSelectedEventArgs> NothingSelected;
		internal abstract IAdapter RawAdapterValue { get; }

		internal void ObserveAdapter(object oldAdapter, object newAdapter)
		{
			observer = observer ?? new Observer(this);
			(oldAdapter as IAdapter)?.UnregisterDataSetObserver(observer);
			(oldAdapter as IExpandableListAdapter)?.UnregisterDataSetObserver(observer);
			(newAdapter as IAdapter)?.RegisterDataSetObserver(observer);
			(newAdapter as IExpandableListAdapter)?.RegisterDataSetObserver(observer);
			RequestLayoutPass();
		}

		/// <summary>Schedules the item views to be asked for again (once, on the UI queue).</summary>
		internal void RequestLayoutPass()
		{
			if (layoutPending)
				return;
			layoutPending = true;
			UiThread.Post(() =>
			{
				layoutPending = false;
				// A destroyed activity's window is gone: its views get no more layout passes, as on Android.
				if ((Context as Android.App.Activity)?.State == ActivityState.Destroyed)
					return;
				Populate();
			});
		}

		/// <summary>Builds the item views now (what the posted layout pass does).</summary>
		public void LayoutNow()
		{
			layoutPending = false;
			Populate();
		}

		internal abstract void Populate();
		public int Count => RawAdapterValue?.Count ?? 0;
		internal virtual long ItemIdAt(int position)
		{
			var a = RawAdapterValue;
			return a != null && position >= 0 && position < a.Count ? a.GetItemId(position) : -1;
		}

		/// <summary>
		/// This stub fixes it at 0. Android returns the adapter position of the first child on
		/// screen, which is 0 only while the list is scrolled to the top.
		/// </summary>
		public int FirstVisiblePosition => 0;
		public View EmptyView { get; set; }

		/// <summary>A tap on an item: fires ItemClick (Android's performItemClick).</summary>
		public virtual bool PerformItemClick(View view, int position, long id)
		{
			if (ItemClick == null)
				return false;
			ItemClick(this, new ItemClickEventArgs(this, view, position, id));
			return true;
		}

		internal void FireItemSelected(View view, int position, long id) => ItemSelected?.Invoke(this, new ItemSelectedEventArgs(this, view, position, id));
		internal void FireNothingSelected() => NothingSelected?.Invoke(this, new NothingSelectedEventArgs(this));
		public virtual int SelectedItemPosition => -1;
		public abstract void SetSelection(int position);
	}

	public abstract class AdapterView<T>(Context context) : AdapterView(context) where T : class, IAdapter
	{
		public abstract T Adapter { get; set; }

		internal override IAdapter RawAdapterValue => Adapter;
	}

	public abstract class AbsListView(Context context) : AdapterView<IListAdapter>(context)
	{
		public interface IOnScrollListener : IJavaObject
		{
			void OnScroll(AbsListView view, int firstVisibleItem, int visibleItemCount, int totalItemCount);
			void OnScrollStateChanged(AbsListView view, [GeneratedEnum] ScrollState scrollState);
		}

		public interface IRecyclerListener : IJavaObject
		{
			void OnMovedToScrapHeap(View view);
		}

		IListAdapter adapter;
		readonly List<(View view, int type)> rows = new List<(View, int)>();
		readonly HashSet<int> checkedPositions = new HashSet<int>();
		IRecyclerListener recycler;
		IOnScrollListener scrollListener;

		public override IListAdapter Adapter
		{
			get => adapter;
			set
			{
				var old = adapter;
				adapter = value;
				ObserveAdapter(old, value);
			}
		}

		public ChoiceMode ChoiceMode { get; set; }

		public void SetItemChecked(int position, bool value)
		{
			// Android's setItemChecked returns without changing anything when ChoiceMode is None.
			// This stub still records the position after clearing the others, so IsItemChecked can
			// then report true.
			if (ChoiceMode != ChoiceMode.Multiple)
				checkedPositions.Clear();
			if (value)
				checkedPositions.Add(position);
			else
				checkedPositions.Remove(position);
			if (position < rows.Count && rows[position].view is ICheckable c)
				c.Checked = value;
		}

		public bool IsItemChecked(int position) => checkedPositions.Contains(position);
		public void SetRecyclerListener(IRecyclerListener listener) => recycler = listener;
		/// <summary>
		/// This stub only stores the listener and never calls it. Android calls OnScroll as soon as
		/// the listener is set, and again as the list lays out or scrolls.
		/// </summary>
		public void SetOnScrollListener(IOnScrollListener listener) => scrollListener = listener;
		/// <summary>
		/// Here, SmoothScrollToPosition and the SetSelection below do nothing. Android scrolls the
		/// list to the given position, and ListView's SetSelection also selects that row.
		/// </summary>
		public void SmoothScrollToPosition(int position) { }
		public override void SetSelection(int position) { }
		public void InvalidateViews() => RequestLayoutPass();

		/// <summary>The rows of items (headers and footers excluded), by adapter position.</summary>
		internal IList<View> ItemRows => rows.Select(r => r.view).ToList();
		internal virtual IEnumerable<View> Headers => Enumerable.Empty<View>();
		internal virtual IEnumerable<View> Footers => Enumerable.Empty<View>();
		internal override void Populate()
		{
			var old = rows.ToList();
			RemoveAllViews();
			rows.Clear();
			foreach (var h in Headers)
				AddView(h);
			var a = adapter;
			if (a != null)
			{
				foreach (var r in old)
					recycler?.OnMovedToScrapHeap(r.view);
				var count = a.Count;
				for (var i = 0; i < count; i++)
				{
					var type = a.GetItemViewType(i);
					View convert = null;
					var reuse = old.FindIndex(r => r.type == type);
					if (reuse >= 0 && i < old.Count && old[i].type == type)
						reuse = i;
					if (reuse >= 0)
					{
						convert = old[reuse].view;
						old.RemoveAt(reuse);
					}
					var view = a.GetView(i, convert, this);
					if (view == null)
						throw new Java.Lang.IllegalStateException("Adapter.GetView returned null for position " + i);
					if (view.ParentGroup != null)
						view.ParentGroup.RemoveView(view);
					if (checkedPositions.Contains(i) && view is ICheckable c)
						c.Checked = true;
					rows.Add((view, type));
					AddView(view);
				}
			}
			foreach (var f in Footers)
				AddView(f);
			if (EmptyView != null)
				EmptyView.Visibility = a == null || a.IsEmpty ? ViewStates.Visible : ViewStates.Gone;
		}

		int HeaderCount => Headers.Count();
		internal override long ItemIdAt(int position) => base.ItemIdAt(position - HeaderCount);
		public override bool PerformItemClick(View view, int position, long id)
		{
			if (ChoiceMode != ChoiceMode.None)
				SetItemChecked(position, ChoiceMode == ChoiceMode.Multiple ? !IsItemChecked(position) : true);
			return base.PerformItemClick(view, position, id);
		}
	}

	public class ListView(Context context) : AbsListView(context)
	{
		readonly List<View> headers = new List<View>();
		readonly List<View> footers = new List<View>();
		public bool ItemsCanFocus { get; set; }

		internal override IEnumerable<View> Headers => headers;
		internal override IEnumerable<View> Footers => footers;
		/// <summary>
		/// These do nothing in this stub. Android's ListView scrolls so that the given row sits at
		/// that offset from the top.
		/// </summary>
		public void SetSelectionFromTop(int position, int y) { }
		public void SmoothScrollToPositionFromTop(int position, int offset) { }
		public void SmoothScrollToPositionFromTop(int position, int offset, int duration) { }
	}

	/// <summary>Shows the selected item's view; a pick (SetSelection) reports ItemSelected on the next layout pass.</summary>
	public class Spinner(Context context) : AdapterView<ISpinnerAdapter>(context)
	{
		ISpinnerAdapter adapter;
		int selected = -1;
		int reported = -1;
		View selectedView;

		public override ISpinnerAdapter Adapter
		{
			get => adapter;
			set
			{
				var old = adapter;
				adapter = value;
				selected = value != null && value.Count > 0 ? 0 : -1;
				ObserveAdapter(old, value);
			}
		}

		public override int SelectedItemPosition => selected;
		public override void SetSelection(int position)
		{
			selected = position;
			RequestLayoutPass();
		}

		public void SetSelection(int position, bool animate) => SetSelection(position);
		internal override void Populate()
		{
			var a = adapter;
			var count = a?.Count ?? 0;
			if (selected >= count)
				selected = count - 1;
			if (selected < 0 && count > 0)
				selected = 0;
			var old = selectedView;
			RemoveAllViews();
			selectedView = null;
			if (selected >= 0)
			{
				selectedView = a.GetView(selected, old, this);
				if (selectedView.ParentGroup != null)
					selectedView.ParentGroup.RemoveView(selectedView);
				AddView(selectedView);
			}
			if (selected != reported)
			{
				reported = selected;
				if (selected >= 0)
					FireItemSelected(selectedView, selected, a.GetItemId(selected));
				else
					FireNothingSelected();
			}
		}
	}

	public class ExpandableListView(Context context) : ListView(context)
	{
		public class GroupClickEventArgs : EventArgs
		{
			public GroupClickEventArgs(bool handled, ExpandableListView parent, View clickedView, int groupPosition, long id)
			{
				Handled = handled;
				Parent = parent;
				ClickedView = clickedView;
				GroupPosition = groupPosition;
				Id = id;
			}

			public bool Handled { get; set; }
			public ExpandableListView Parent { get; }
			public View ClickedView { get; }
			public int GroupPosition { get; }
			public long Id { get; }
		}

		public class ChildClickEventArgs : EventArgs
		{
			public ChildClickEventArgs(bool handled, ExpandableListView parent, View clickedView, int groupPosition, int childPosition, long id)
			{
				Handled = handled;
				Parent = parent;
				ClickedView = clickedView;
				GroupPosition = groupPosition;
				ChildPosition = childPosition;
				Id = id;
			}

			public bool Handled { get; set; }
			public ExpandableListView Parent { get; }
			public View ClickedView { get; }
			public int GroupPosition { get; }
			public int ChildPosition { get; }
			public long Id { get; }
		}

		public class GroupExpandEventArgs : EventArgs
		{
			public GroupExpandEventArgs(int groupPosition)
			{
				GroupPosition = groupPosition;
			}

			public int GroupPosition { get; }
		}

		public class GroupCollapseEventArgs : EventArgs
		{
			public GroupCollapseEventArgs(int groupPosition)
			{
				GroupPosition = groupPosition;
			}

			public int GroupPosition { get; }
		}

		IExpandableListAdapter expandable;
		readonly HashSet<int> expanded = new HashSet<int>();
		readonly List<(int group, int child, View view)> flat = new List<(int, int, View)>();
		public event EventHandler<GroupClickEventArgs> GroupClick;
		public event EventHandler<ChildClickEventArgs> ChildClick;
		public event EventHandler<GroupExpandEventArgs> GroupExpand;
		public event EventHandler<GroupCollapseEventArgs> GroupCollapse;
		public IExpandableListAdapter ExpandableListAdapter => expandable;
		public void SetAdapter(IExpandableListAdapter adapter)
		{
			var old = expandable;
			expandable = adapter;
			expanded.Clear();
			ObserveAdapter(old, adapter);
		}

		public bool ExpandGroup(int groupPosition) => ExpandGroup(groupPosition, false);
		public bool ExpandGroup(int groupPosition, bool animate)
		{
			if (!expanded.Add(groupPosition))
				return false;
			expandable?.OnGroupExpanded(groupPosition);
			GroupExpand?.Invoke(this, new GroupExpandEventArgs(groupPosition));
			RequestLayoutPass();
			return true;
		}

		public bool CollapseGroup(int groupPosition)
		{
			if (!expanded.Remove(groupPosition))
				return false;
			expandable?.OnGroupCollapsed(groupPosition);
			GroupCollapse?.Invoke(this, new GroupCollapseEventArgs(groupPosition));
			RequestLayoutPass();
			return true;
		}

		public bool IsGroupExpanded(int groupPosition) => expanded.Contains(groupPosition);
		/// <summary>
		/// This does nothing in this stub. Android selects the group and scrolls to it.
		/// </summary>
		public void SetSelectedGroup(int groupPosition) { }
		/// <summary>
		/// This stub always gives true. Android returns false when the group or child position does
		/// not exist.
		/// </summary>
		public bool SetSelectedChild(int groupPosition, int childPosition, bool shouldExpandGroup)
		{
			if (shouldExpandGroup)
				ExpandGroup(groupPosition);
			return true;
		}

		internal override void Populate()
		{
			if (expandable == null)
			{
				base.Populate();
				return;
			}
			var oldGroups = flat.Where(f => f.child < 0).Select(f => f.view).ToList();
			var oldChildren = flat.Where(f => f.child >= 0).Select(f => f.view).ToList();
			RemoveAllViews();
			flat.Clear();
			var a = expandable;
			for (var g = 0; g < a.GroupCount; g++)
			{
				var isExpanded = expanded.Contains(g);
				var convert = oldGroups.Count > 0 ? oldGroups[0] : null;
				if (convert != null)
					oldGroups.RemoveAt(0);
				var gv = a.GetGroupView(g, isExpanded, convert, this);
				Add(g, -1, gv);
				if (!isExpanded)
					continue;
				var n = a.GetChildrenCount(g);
				for (var c = 0; c < n; c++)
				{
					var cc = oldChildren.Count > 0 ? oldChildren[0] : null;
					if (cc != null)
						oldChildren.RemoveAt(0);
					Add(g, c, a.GetChildView(g, c, c == n - 1, cc, this));
				}
			}
		}

		void Add(int g, int c, View v)
		{
			if (v.ParentGroup != null)
				v.ParentGroup.RemoveView(v);
			flat.Add((g, c, v));
			AddView(v);
		}

		internal override long ItemIdAt(int position)
		{
			if (expandable == null)
				return base.ItemIdAt(position);
			if (position < 0 || position >= flat.Count)
				return -1;
			var f = flat[position];
			return f.child < 0 ? expandable.GetGroupId(f.group) : expandable.GetChildId(f.group, f.child);
		}

		/// <summary>A tap on a row of the flat list: a group row fires GroupClick and, unless handled, expands or collapses; a child row fires ChildClick.</summary>
		public override bool PerformItemClick(View view, int position, long id)
		{
			if (expandable == null)
				return base.PerformItemClick(view, position, id);
			if (position < 0 || position >= flat.Count)
				return false;
			var f = flat[position];
			if (f.child < 0)
			{
				// As Xamarin's listener, a handler takes the click unless it sets Handled to false.
				var e = new GroupClickEventArgs(true, this, f.view, f.group, expandable.GetGroupId(f.group));
				if (GroupClick != null)
				{
					GroupClick(this, e);
					if (e.Handled)
						return true;
				}
				if (IsGroupExpanded(f.group))
					CollapseGroup(f.group);
				else
					ExpandGroup(f.group);
				return true;
			}
			if (ChildClick == null)
				return false;
			var ce = new ChildClickEventArgs(true, this, f.view, f.group, f.child, expandable.GetChildId(f.group, f.child));
			ChildClick(this, ce);
			return ce.Handled;
		}
	}
}
