// Stand-in for the third-party Android libraries the app binds to: Android.Arch.Lifecycle (ProcessLifecycleOwner calls
// the observers' [Lifecycle.Event.OnStart]/[OnStop] methods when the app's first activity starts / last one stops),
// Google Play services (Analytics records hits; availability reports success), HockeyApp (crash reporting: no-op),
// MonoDroid.TimesSquare (a calendar picker view with its events), XamDroid.ExpandableRecyclerView (a RecyclerView
// adapter over parents whose children show when the parent row is tapped).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.OS;
using Android.StandIn;
using Android.Support.V7.Widget;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Android.Arch.Lifecycle
{
	public interface ILifecycleObserver : Android.Runtime.IJavaObject { }
	public interface ILifecycleOwner : Android.Runtime.IJavaObject
	{
		Lifecycle Lifecycle { get; }
	}

	public class Lifecycle() : Java.Lang.Object
	{
		public sealed class Event : Java.Lang.Object
		{
			Event() { }

			[AttributeUsage(AttributeTargets.Method)]
			public sealed class OnStartAttribute : Attribute { }

			[AttributeUsage(AttributeTargets.Method)]
			public sealed class OnStopAttribute : Attribute { }
		}

		internal readonly List<ILifecycleObserver> observers = new List<ILifecycleObserver>();


		/// <summary>
		/// The observer is only stored, so one added while the app is already started gets no
		/// catch-up OnStart, unlike the Android lifecycle registry.
		/// </summary>
		public void AddObserver(ILifecycleObserver observer) => observers.Add(observer);
	}

	public sealed class ProcessLifecycleOwner : Java.Lang.Object, ILifecycleOwner
	{
		static readonly ProcessLifecycleOwner instance = new ProcessLifecycleOwner();
		readonly Lifecycle lifecycle = new Lifecycle();

		ProcessLifecycleOwner() { }
		public static ILifecycleOwner Get() => instance;
		public Lifecycle Lifecycle => lifecycle;
		internal static ProcessLifecycleOwner Instance => instance;
		internal void Dispatch(bool started)
		{
			var attr = started ? typeof(Lifecycle.Event.OnStartAttribute) : typeof(Lifecycle.Event.OnStopAttribute);
			foreach (var o in lifecycle.observers.ToList())
			{
				foreach (var m in o.GetType().GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
				{
					if (!m.IsDefined(attr, true))
						continue;
					var p = m.GetParameters();
					m.Invoke(o, p.Length == 0 ? new object[0] : new object[] { this });
				}
			}
		}
	}
}

namespace Android.Gms.Common
{
	public static class ConnectionResult
	{
		public const int Success = 0;
	}

	public class GoogleApiAvailability : Java.Lang.Object
	{
		public static GoogleApiAvailability Instance { get; } = new GoogleApiAvailability();
		/// <summary>
		/// Always reports success, whatever the device, so error dialogs and resolution paths are
		/// never reached through this stub.
		/// </summary>
		public int IsGooglePlayServicesAvailable(Context context) => ConnectionResult.Success;
		/// <summary>
		/// Always false, so no error is treated as user-resolvable here.
		/// </summary>
		public bool IsUserResolvableError(int errorCode) => false;
		public Dialog GetErrorDialog(Activity activity, int errorCode, int requestCode) => new Dialog(activity);
	}
}

namespace Android.Gms.Analytics
{
	/// <summary>Analytics: trackers record the hits sent (Hits) instead of sending them.</summary>
	public class GoogleAnalytics : Java.Lang.Object
	{
		static GoogleAnalytics instance;
		public static readonly List<IDictionary<string, string>> Hits = new List<IDictionary<string, string>>();
		public static GoogleAnalytics GetInstance(Context context) => instance ?? (instance = new GoogleAnalytics());
		/// <summary>
		/// The tracking id is ignored, and each call returns a new Tracker.
		/// </summary>
		public Tracker NewTracker(string trackingId) => new Tracker();
		public Tracker NewTracker(int configResId) => new Tracker();
		/// <summary>
		/// The dispatch period is ignored; hits are only recorded in Hits and never dispatched.
		/// </summary>
		public void SetLocalDispatchPeriod(int dispatchPeriodInSeconds) { }
	}

	public class Tracker() : Java.Lang.Object
	{
		public string ScreenName { get; private set; }

		public void SetScreenName(string screenName) => ScreenName = screenName;
		public void Send(IDictionary<string, string> @params)
		{
			var hit = new Dictionary<string, string>(@params);
			if (ScreenName != null)
				hit["&cd"] = ScreenName;
			lock (GoogleAnalytics.Hits)
				GoogleAnalytics.Hits.Add(hit);
		}
	}
}

namespace Android.Gms.Analytics.HitBuilders
{
	public class HitBuilder : Java.Lang.Object
	{
		protected readonly Dictionary<string, string> values = new Dictionary<string, string>();
		public IDictionary<string, string> Build() => new Dictionary<string, string>(values);
	}

	public class ScreenViewBuilder : HitBuilder
	{
		public ScreenViewBuilder()
		{
			values["&t"] = "screenview";
		}
	}

	public class EventBuilder : HitBuilder
	{
		public EventBuilder()
		{
			values["&t"] = "event";
		}

		public EventBuilder SetCategory(string category)
		{
			values["&ec"] = category;
			return this;
		}

		public EventBuilder SetAction(string action)
		{
			values["&ea"] = action;
			return this;
		}

		public EventBuilder SetLabel(string label)
		{
			values["&el"] = label;
			return this;
		}
	}

	public class ExceptionBuilder : HitBuilder
	{
		public ExceptionBuilder()
		{
			values["&t"] = "exception";
		}

		public ExceptionBuilder SetDescription(string description)
		{
			values["&exd"] = description;
			return this;
		}

		public ExceptionBuilder SetFatal(bool fatal)
		{
			values["&exf"] = fatal ? "1" : "0";
			return this;
		}
	}
}

namespace HockeyApp.Android
{
	public abstract class CrashManagerListener : Java.Lang.Object
	{
		/// <summary>
		/// Defaults to false; no crash is uploaded here whatever the override returns, since
		/// CrashManager.Register does nothing.
		/// </summary>
		public virtual bool ShouldAutoUploadCrashes() => false;
	}

	/// <summary>Crash reporting: registration is kept, nothing is uploaded.</summary>
	public static class CrashManager
	{
		public static void Register(Context context, string appIdentifier, CrashManagerListener listener) { }
	}
}

namespace MonoDroid.TimesSquare
{
	public class DateSelectedEventArgs(DateTime selectedDate) : EventArgs
	{
		public DateTime SelectedDate { get; } = selectedDate;
	}

	public delegate bool DateSelectableHandler(DateTime date);

	/// <summary>A month calendar: Init sets the range; a driver picks a day (SelectDate), turns the month, or taps the title.</summary>
	public class CalendarPickerView(Context context) : LinearLayout(context)
	{
		public enum ChangeDirectionEnum
		{
			Left = 0,
			Right = 1,
			Previous = Left,
			Next = Right,
		}

		public sealed class FluentInitializer : Java.Lang.Object
		{
			readonly CalendarPickerView view;
			internal FluentInitializer(CalendarPickerView view)
			{
				this.view = view;
			}

			public FluentInitializer WithSelectedDate(DateTime selectedDate)
			{
				view.SelectedDate = selectedDate.Date;
				view.ActiveMonth = new DateTime(selectedDate.Year, selectedDate.Month, 1);
				return this;
			}
		}

		public event EventHandler<DateSelectedEventArgs> OnDateSelected;
		public event EventHandler<DateSelectedEventArgs> OnInvalidDateSelected;
		public event DateSelectableHandler OnDateSelectable;
		public event EventHandler<ChangeDirectionEnum> OnMonthChanged;
		public event EventHandler OnTitleClicked;
		public DateTime MinDate { get; private set; }
		public DateTime MaxDate { get; private set; }
		public DateTime ActiveMonth { get; private set; }
		public DateTime? SelectedDate { get; private set; }

		public FluentInitializer Init(DateTime minDate, DateTime maxDate) => Init(minDate, maxDate, (IDictionary<DateTime, long>)null);
		public FluentInitializer Init(DateTime minDate, DateTime maxDate, IDictionary<DateTime, long> itemsCount)
		{
			MinDate = minDate.Date;
			MaxDate = maxDate.Date;
			ActiveMonth = new DateTime(minDate.Year, minDate.Month, 1);
			SelectedDate = null;
			return new FluentInitializer(this);
		}

		public bool IsSelectable(DateTime date)
		{
			date = date.Date;
			if (date < MinDate || date > MaxDate)
				return false;
			return OnDateSelectable == null || OnDateSelectable(date);
		}

		/// <summary>A tap on a day: OnDateSelected when it is selectable, else OnInvalidDateSelected.</summary>
		public void SelectDate(DateTime date)
		{
			date = date.Date;
			if (IsSelectable(date))
			{
				SelectedDate = date;
				OnDateSelected?.Invoke(this, new DateSelectedEventArgs(date));
			}
			else
				OnInvalidDateSelected?.Invoke(this, new DateSelectedEventArgs(date));
		}

		/// <summary>A tap on a month arrow: OnMonthChanged fires before ActiveMonth moves.</summary>
		public void ChangeMonth(ChangeDirectionEnum direction)
		{
			OnMonthChanged?.Invoke(this, direction);
			ActiveMonth = ActiveMonth.AddMonths(direction == ChangeDirectionEnum.Right ? 1 : -1);
		}

		public void ClickTitle() => OnTitleClicked?.Invoke(this, EventArgs.Empty);

		/// <summary>A tap on the calendar itself (not on a day) is a tap on its month title.</summary>
		public override bool PerformClick()
		{
			ClickTitle();
			return OnTitleClicked != null;
		}
		public override string ToString() => base.ToString() + " " + ActiveMonth.ToString("yyyy-MM") + (SelectedDate.HasValue ? " selected " + SelectedDate.Value.ToString("yyyy-MM-dd") : "");
	}
}

namespace XamDroid.ExpandableRecyclerView
{
	public interface IParentObject
	{
		List<object> ChildObjectList { get; set; }
	}

	public class ParentViewHolder : global::Android.Support.V7.Widget.RecyclerView.ViewHolder
	{
		public ParentViewHolder(View itemView) : base(itemView) { }
		public bool IsExpanded { get; internal set; }

		internal bool clickHooked;
	}

	public class ChildViewHolder : global::Android.Support.V7.Widget.RecyclerView.ViewHolder
	{
		public ChildViewHolder(View itemView) : base(itemView) { }
	}

	/// <summary>
	/// Parents first, each followed by its ChildObjectList when expanded (a tap on the parent row toggles it).
	/// The flat list is rebuilt from the parent list at every layout pass, keeping which parents are expanded.
	/// </summary>
	public abstract class ExpandableRecyclerAdapter<P, C> : global::Android.Support.V7.Widget.RecyclerView.Adapter where P : ParentViewHolder where C : ChildViewHolder
	{
		const int TypeParent = 0;
		const int TypeChild = 1;
		const string ExpandedStateKey = "ExpandableRecyclerAdapter.ExpandedState";
		protected readonly Context _context;
		protected readonly List<IParentObject> _parentItemList;
		protected readonly List<object> _itemList = new List<object>();
		readonly HashSet<IParentObject> expanded = new HashSet<IParentObject>();
		protected ExpandableRecyclerAdapter(Context context, List<IParentObject> parentItemList)
		{
			_context = context;
			_parentItemList = parentItemList ?? new List<IParentObject>();
			Rebuild();
		}

		public bool ParentAndIconExpandOnClick { get; set; }

		public abstract P OnCreateParentViewHolder(ViewGroup parentViewGroup);
		public abstract C OnCreateChildViewHolder(ViewGroup childViewGroup);
		public abstract void OnBindParentViewHolder(P parentViewHolder, int position, object parentObject);
		public abstract void OnBindChildViewHolder(C childViewHolder, int position, object childObject);

		void Rebuild()
		{
			_itemList.Clear();
			expanded.RemoveWhere(p => !_parentItemList.Contains(p));
			foreach (var p in _parentItemList)
			{
				_itemList.Add(p);
				if (expanded.Contains(p) && p.ChildObjectList != null)
					_itemList.AddRange(p.ChildObjectList);
			}
		}

		internal override void BeforeLayout() => Rebuild();
		public override int ItemCount
		{
			get
			{
				Rebuild();
				return _itemList.Count;
			}
		}

		public override int GetItemViewType(int position) => _itemList[position] is IParentObject ? TypeParent : TypeChild;
		public override global::Android.Support.V7.Widget.RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType) =>
			viewType == TypeParent ? (global::Android.Support.V7.Widget.RecyclerView.ViewHolder)OnCreateParentViewHolder(parent) : OnCreateChildViewHolder(parent);

		public override void OnBindViewHolder(global::Android.Support.V7.Widget.RecyclerView.ViewHolder holder, int position)
		{
			var item = _itemList[position];
			if (item is IParentObject parent)
			{
				var ph = (P)holder;
				ph.IsExpanded = expanded.Contains(parent);
				if (!ph.clickHooked)
				{
					ph.clickHooked = true;
					ph.ItemView.Click += (s, e) => OnParentItemClickListener(ph.AdapterPosition);
				}
				OnBindParentViewHolder(ph, position, parent);
			}
			else
				OnBindChildViewHolder((C)holder, position, item);
		}

		/// <summary>A tap on the parent row at a flat position: expands or collapses it (a child's position is ignored).</summary>
		public void OnParentItemClickListener(int position)
		{
			if (position < 0 || position >= _itemList.Count || !(_itemList[position] is IParentObject p))
				return;
			if (!expanded.Remove(p))
				expanded.Add(p);
			Rebuild();
			NotifyDataSetChanged();
		}

		public void ExpandAllParents()
		{
			foreach (var p in _parentItemList)
				expanded.Add(p);
			NotifyDataSetChanged();
		}

		public void OnSaveInstanceState(Bundle savedInstanceStateBundle)
		{
			savedInstanceStateBundle?.PutIntArray(ExpandedStateKey, _parentItemList.Select((p, i) => expanded.Contains(p) ? i : -1).Where(i => i >= 0).ToArray());
		}

		public void OnRestoreInstanceState(Bundle savedInstanceStateBundle)
		{
			var indexes = savedInstanceStateBundle?.GetIntArray(ExpandedStateKey);
			if (indexes == null)
				return;
			expanded.Clear();
			foreach (var i in indexes.Where(i => i < _parentItemList.Count))
				expanded.Add(_parentItemList[i]);
			NotifyDataSetChanged();
		}
	}
}
