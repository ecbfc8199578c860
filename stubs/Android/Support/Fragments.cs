// Stand-in for Android.Support.V4.App of the Xamarin support library: Fragment, FragmentActivity, FragmentManager and
// FragmentTransaction (fragments follow their host's lifecycle: OnAttach, OnCreate, OnCreateView (the view goes into
// its container), OnViewCreated, OnActivityCreated, OnStart, OnResume, and back down on removal), the back stack,
// DialogFragment, ListFragment, FragmentPagerAdapter, NotificationCompat.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.StandIn;
using Android.Views;
using Android.Widget;

namespace Android.Support.V4.App
{
	using View = Android.Views.View;
	public class Fragment() : Java.Lang.Object
	{
		internal const int Initializing = 0;
		internal const int Created = 1;
		internal const int ActivityCreated = 2;
		internal const int Started = 3;
		internal const int Resumed = 4;
		internal int state;
		internal FragmentManager manager;
		internal int containerId;
		internal ViewGroup container;
		internal bool hidden;
		internal bool inLayout;
		bool hasOptionsMenu;


		public FragmentActivity Activity => manager?.HostActivity;
		public Context Context => Activity;
		public Bundle Arguments { get; set; }
		public View View { get; internal set; }
		public string Tag { get; internal set; }
		public int Id => containerId;
		public bool IsAdded => manager != null && state >= Created && !IsRemoving;
		public bool IsRemoving { get; internal set; }
		public bool IsDetached { get; internal set; }
		public bool IsHidden => hidden;
		public bool IsVisible => IsAdded && !hidden && View != null && View.IsShown;
		/// <summary>
		/// Stored but never read in this stub, whereas Android keeps such a fragment across its
		/// activity's re-creation.
		/// </summary>
		public bool RetainInstance { get; set; }
		public FragmentManager FragmentManager => manager;
		public Fragment ParentFragment => manager?.ParentFragment;
		public bool HasOptionsMenu
		{
			get => hasOptionsMenu;
			set => SetHasOptionsMenu(value);
		}

		public void SetHasOptionsMenu(bool value)
		{
			if (hasOptionsMenu == value)
				return;
			hasOptionsMenu = value;
			if (IsAdded && !hidden)
				Activity?.InvalidateOptionsMenu();
		}

		public Android.Content.Res.Resources Resources
		{
			get
			{
				if (Activity == null)
					throw new Java.Lang.IllegalStateException("Fragment " + this + " not attached to Activity");
				return Activity.Resources;
			}
		}

		public string GetString(int resId) => Resources.GetString(resId);
		public string GetString(int resId, params Java.Lang.Object[] formatArgs) => Resources.GetString(resId, formatArgs);
		public void StartActivity(Intent intent)
		{
			if (Activity == null)
				throw new Java.Lang.IllegalStateException("Fragment " + this + " not attached to Activity");
			Activity.StartActivity(intent);
		}

		public void StartActivityForResult(Intent intent, int requestCode)
		{
			if (Activity == null)
				throw new Java.Lang.IllegalStateException("Fragment " + this + " not attached to Activity");
			Activity.StartActivityForResultFrom(this, intent, requestCode);
		}

		public LayoutInflater LayoutInflater => Activity?.LayoutInflater;

		// ---- callbacks -------------------------------------------------------------------------------------

		public virtual void OnAttach(Context context) { }
		public virtual void OnCreate(Bundle savedInstanceState) { }
		public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
		public virtual void OnViewCreated(View view, Bundle savedInstanceState) { }
		public virtual void OnActivityCreated(Bundle savedInstanceState) { }
		public virtual void OnStart() { }
		public virtual void OnResume() { }
		public virtual void OnPause() { }
		public virtual void OnStop() { }
		public virtual void OnDestroyView() { }
		public virtual void OnDestroy() { }
		public virtual void OnDetach() { }
		public virtual void OnSaveInstanceState(Bundle outState) { }
		public virtual void OnHiddenChanged(bool hidden) { }
		public virtual void OnActivityResult(int requestCode, [GeneratedEnum] Android.App.Result resultCode, Intent data) { }
		public virtual void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater) { }
		public virtual void OnPrepareOptionsMenu(IMenu menu) { }
		public virtual bool OnOptionsItemSelected(IMenuItem item) => false;
		public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults) { }
		internal virtual void AfterViewCreated(Bundle saved) { }
		internal virtual void OnStartedInternal() { }
		internal virtual void OnStoppingInternal() { }
		internal virtual void OnDestroyingViewInternal() { }
		public override string ToString() => GetType().Name + (Tag != null ? " [" + Tag + "]" : "");
	}

	public class FragmentActivity() : Android.App.Activity
	{
		FragmentManager manager;
		readonly Dictionary<int, Fragment> resultFragments = new Dictionary<int, Fragment>();


		public FragmentManager SupportFragmentManager => manager ?? (manager = new FragmentManager(this, null));
		internal override void OnHostCreated() => SupportFragmentManager.MoveAllTo(Fragment.Created);
		internal override void OnHostStarting()
		{
			SupportFragmentManager.ExecutePendingTransactions();
			SupportFragmentManager.MoveAllTo(Fragment.Started);
		}

		internal override void OnHostResumed() => SupportFragmentManager.MoveAllTo(Fragment.Resumed);
		internal override void OnHostPausing() => SupportFragmentManager.MoveAllTo(Fragment.Started);
		internal override void OnHostStopping() => SupportFragmentManager.MoveAllTo(Fragment.ActivityCreated);
		internal override void OnHostDestroying() => SupportFragmentManager.MoveAllTo(Fragment.Initializing);
		internal void StartActivityForResultFrom(Fragment fragment, Intent intent, int requestCode)
		{
			var code = 0x10000 + requestCode;
			resultFragments[code] = fragment;
			StartActivityForResult(intent, code);
		}

		internal override void CreateFragmentMenus(IMenu menu)
		{
			foreach (var f in SupportFragmentManager.AllActive())
			{
				if (f.HasOptionsMenu && !f.IsHidden)
				{
					f.OnCreateOptionsMenu(menu, MenuInflater);
					f.OnPrepareOptionsMenu(menu);
				}
			}
		}

		public override bool DispatchOptionsItemSelected(IMenuItem item)
		{
			if (OnOptionsItemSelected(item))
				return true;
			foreach (var f in SupportFragmentManager.AllActive())
				if (f.HasOptionsMenu && !f.IsHidden && f.OnOptionsItemSelected(item))
					return true;
			return false;
		}

		/// <summary>Back pops the fragment back stack first, then finishes (as FragmentActivity does).</summary>
		public override void OnBackPressed()
		{
			if (SupportFragmentManager.PopBackStackImmediate())
				return;
			base.OnBackPressed();
		}

		protected override void OnActivityResult(int requestCode, [GeneratedEnum] Android.App.Result resultCode, Intent data)
		{
			if (resultFragments.TryGetValue(requestCode, out var f))
			{
				resultFragments.Remove(requestCode);
				f.OnActivityResult(requestCode - 0x10000, resultCode, data);
			}
		}
	}

	public class FragmentManager : Java.Lang.Object
	{
		internal sealed class Op
		{
			public string Cmd;
			public Fragment Fragment;
			public int ContainerId;
			public ViewGroup Container;
			public string Tag;
			public List<Fragment> Removed = new List<Fragment>();
		}

		internal sealed class Record
		{
			public readonly List<Op> Ops = new List<Op>();
			public string Name;
			public bool AddToBackStack;
		}

		readonly FragmentActivity activity;
		readonly Fragment parent;
		readonly List<Fragment> added = new List<Fragment>();
		readonly List<Record> backStack = new List<Record>();
		readonly List<Record> pending = new List<Record>();
		int hostState;
		bool executing;

		internal FragmentManager(FragmentActivity activity, Fragment parent)
		{
			this.activity = activity;
			this.parent = parent;
		}

		internal FragmentActivity HostActivity => activity ?? parent?.Activity;
		internal Fragment ParentFragment => parent;
		public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);
		public IList<Fragment> Fragments => added.ToList();
		public int BackStackEntryCount => backStack.Count;
		public Fragment FindFragmentById(int id) => added.LastOrDefault(f => f.containerId == id || f.View?.Id == id);
		/// <summary>An added fragment by its tag, else one that a back stack entry replaced or removed (Android keeps those active).</summary>
		public Fragment FindFragmentByTag(string tag) => tag == null ? null : added.LastOrDefault(f => f.Tag == tag)
			?? backStack.SelectMany(r => r.Ops).SelectMany(o => o.Cmd == "remove" || o.Cmd == "detach" ? new List<Fragment> { o.Fragment } : o.Removed).LastOrDefault(f => f.Tag == tag);
		public bool IsDestroyed => hostState == Fragment.Initializing && HostActivity?.IsDestroyed == true;

		/// <summary>Every added fragment and the fragments of their child managers.</summary>
		internal IEnumerable<Fragment> AllActive()
		{
			foreach (var f in added.ToList())
				yield return f;
		}

		internal void Enqueue(Record r)
		{
			pending.Add(r);
			UiThread.Post(() => ExecutePendingTransactions());
		}

		public bool ExecutePendingTransactions()
		{
			if (executing)
				return false;
			var any = false;
			while (pending.Count > 0)
			{
				var r = pending[0];
				pending.RemoveAt(0);
				Execute(r);
				any = true;
			}
			return any;
		}

		internal void Execute(Record r)
		{
			executing = true;
			try
			{
				foreach (var op in r.Ops)
					Apply(op, false);
				if (r.AddToBackStack)
					backStack.Add(r);
			}
			finally
			{
				executing = false;
			}
			HostActivity?.InvalidateOptionsMenu();
		}

		void Apply(Op op, bool reverse)
		{
			var f = op.Fragment;
			switch (op.Cmd)
			{
				case "add":
					if (reverse)
						RemoveFragment(f);
					else
						AddFragment(f, op.ContainerId, op.Container, op.Tag);
					break;
				case "replace":
					if (reverse)
					{
						RemoveFragment(f);
						foreach (var old in op.Removed)
							AddFragment(old, old.containerId, old.container, old.Tag);
					}
					else
					{
						op.Removed.Clear();
						foreach (var old in added.Where(x => x.containerId == op.ContainerId && x != f).ToList())
						{
							op.Removed.Add(old);
							RemoveFragment(old);
						}
						// A fragment already added stays as it is, as Android's replace leaves it.
						if (!added.Contains(f))
							AddFragment(f, op.ContainerId, null, op.Tag);
					}
					break;
				case "remove":
					if (reverse)
						AddFragment(f, f.containerId, f.container, f.Tag);
					else
						RemoveFragment(f);
					break;
				case "hide":
					SetHidden(f, !reverse);
					break;
				case "show":
					SetHidden(f, reverse);
					break;
				case "detach":
					if (reverse)
						AddFragment(f, f.containerId, f.container, f.Tag);
					else
					{
						RemoveFragment(f);
						f.IsDetached = true;
					}
					break;
				case "attach":
					if (reverse)
						RemoveFragment(f);
					else
					{
						f.IsDetached = false;
						AddFragment(f, f.containerId, f.container, f.Tag);
					}
					break;
			}
		}

		void SetHidden(Fragment f, bool hide)
		{
			if (f.hidden == hide)
				return;
			f.hidden = hide;
			if (f.View != null)
				f.View.Visibility = hide ? ViewStates.Gone : ViewStates.Visible;
			f.OnHiddenChanged(hide);
			HostActivity?.InvalidateOptionsMenu();
		}

		void AddFragment(Fragment f, int containerId, ViewGroup container, string tag)
		{
			if (added.Contains(f))
				throw new Java.Lang.IllegalStateException("Fragment already added: " + f);
			f.manager = this;
			f.containerId = containerId;
			f.container = container;
			if (tag != null)
				f.Tag = tag;
			f.IsRemoving = false;
			added.Add(f);
			MoveTo(f, hostState);
		}

		void RemoveFragment(Fragment f)
		{
			if (!added.Contains(f))
				return;
			f.IsRemoving = true;
			MoveTo(f, Fragment.Initializing);
			added.Remove(f);
			f.IsRemoving = false;
		}

		/// <summary>A &lt;fragment&gt; of a layout: added at once into its placeholder.</summary>
		internal void AddInLayout(Fragment f, ViewGroup holder, string tag)
		{
			f.inLayout = true;
			var r = new Record();
			r.Ops.Add(new Op { Cmd = "add", Fragment = f, ContainerId = holder.Id, Container = holder, Tag = tag });
			Execute(r);
		}

		internal void MoveAllTo(int state)
		{
			hostState = state;
			if (state >= Fragment.Started)
				ExecutePendingTransactions();
			var list = state >= Fragment.Created ? added.ToList() : added.AsEnumerable().Reverse().ToList();
			foreach (var f in list)
				MoveTo(f, state);
		}

		ViewGroup FindContainer(Fragment f)
		{
			if (f.container != null)
				return f.container;
			if (f.containerId == 0)
				return null;
			View found = parent != null ? parent.View?.FindViewById(f.containerId) : activity?.FindViewById(f.containerId);
			if (found == null)
				throw new Java.Lang.IllegalArgumentException("No view found for id 0x" + f.containerId.ToString("x") + " (" + ResourceTable.GetName("id", f.containerId) + ") for fragment " + f);
			return found as ViewGroup ?? throw new Java.Lang.IllegalArgumentException("The container of " + f + " is not a ViewGroup");
		}

		void MoveTo(Fragment f, int target)
		{
			// The state passed to every callback here is null, and the Bundle filled by
			// OnSaveInstanceState is dropped, so nothing is ever restored. Android hands the saved
			// state back when it re-creates a fragment.
			var saved = (Bundle)null;
			while (f.state < target)
			{
				switch (f.state)
				{
					case Fragment.Initializing:
						f.OnAttach((Context)HostActivity);
						f.OnCreate(saved);
						f.state = Fragment.Created;
						break;
					case Fragment.Created:
						var container = FindContainer(f);
						var view = f.OnCreateView(HostActivity.LayoutInflater, container, saved);
						f.View = view;
						if (view != null)
						{
							if (container != null && !(f is DialogFragment))
							{
								if (view.ParentGroup != null)
									view.ParentGroup.RemoveView(view);
								container.AddView(view);
							}
							if (f.hidden)
								view.Visibility = ViewStates.Gone;
							f.OnViewCreated(view, saved);
						}
						f.container = container;
						f.AfterViewCreated(saved);
						f.OnActivityCreated(saved);
						f.state = Fragment.ActivityCreated;
						break;
					case Fragment.ActivityCreated:
						f.OnStart();
						f.state = Fragment.Started;
						f.OnStartedInternal();
						break;
					case Fragment.Started:
						f.OnResume();
						f.state = Fragment.Resumed;
						break;
				}
			}
			while (f.state > target)
			{
				switch (f.state)
				{
					case Fragment.Resumed:
						f.OnPause();
						f.state = Fragment.Started;
						break;
					case Fragment.Started:
						if (!f.IsRemoving && HostActivity?.IsFinishing == false)
							f.OnSaveInstanceState(new Bundle());
						f.OnStoppingInternal();
						f.OnStop();
						f.state = Fragment.ActivityCreated;
						break;
					case Fragment.ActivityCreated:
						if (target >= Fragment.ActivityCreated)
							return;
						f.OnDestroyView();
						f.OnDestroyingViewInternal();
						if (f.View?.ParentGroup != null)
							f.View.ParentGroup.RemoveView(f.View);
						f.View = null;
						f.state = Fragment.Created;
						break;
					case Fragment.Created:
						f.OnDestroy();
						f.OnDetach();
						f.state = Fragment.Initializing;
						if (!f.IsRemoving)
							f.manager = null;
						break;
				}
			}
		}

		public void PopBackStack() => UiThread.Post(() => PopBackStackImmediate());
		public void PopBackStack(string name, int flags) => UiThread.Post(() => PopBackStackImmediate(name, flags));
		public bool PopBackStackImmediate()
		{
			ExecutePendingTransactions();
			if (backStack.Count == 0)
				return false;
			var r = backStack[backStack.Count - 1];
			backStack.RemoveAt(backStack.Count - 1);
			foreach (var op in Enumerable.Reverse(r.Ops))
				Apply(op, true);
			HostActivity?.InvalidateOptionsMenu();
			return true;
		}

		public const int PopBackStackInclusive = 1;
		public bool PopBackStackImmediate(string name, int flags)
		{
			ExecutePendingTransactions();
			if (backStack.Count == 0)
				return false;
			var index = name == null ? backStack.Count - 1 : backStack.FindLastIndex(r => r.Name == name);
			if (index < 0)
				return false;
			if ((flags & PopBackStackInclusive) == 0)
				index++;
			while (backStack.Count > index)
				PopBackStackImmediate();
			return true;
		}
	}

	public class FragmentTransaction : Java.Lang.Object
	{
		readonly FragmentManager manager;
		readonly FragmentManager.Record record = new FragmentManager.Record();
		bool committed;
		bool addToBackStack;

		internal FragmentTransaction(FragmentManager manager)
		{
			this.manager = manager;
		}

		FragmentTransaction Op(string cmd, Fragment f, int containerId, string tag)
		{
			if (f == null)
				throw new ArgumentNullException("fragment");
			record.Ops.Add(new FragmentManager.Op { Cmd = cmd, Fragment = f, ContainerId = containerId, Tag = tag });
			return this;
		}

		public FragmentTransaction Add(int containerViewId, Fragment fragment) => Op("add", fragment, containerViewId, null);
		public FragmentTransaction Add(int containerViewId, Fragment fragment, string tag) => Op("add", fragment, containerViewId, tag);
		public FragmentTransaction Add(Fragment fragment, string tag) => Op("add", fragment, 0, tag);
		internal FragmentTransaction AddInto(ViewGroup container, Fragment fragment, string tag)
		{
			record.Ops.Add(new FragmentManager.Op { Cmd = "add", Fragment = fragment, ContainerId = container.Id, Container = container, Tag = tag });
			return this;
		}
		public FragmentTransaction Replace(int containerViewId, Fragment fragment) => Op("replace", fragment, containerViewId, null);
		public FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag) => Op("replace", fragment, containerViewId, tag);
		public FragmentTransaction Remove(Fragment fragment) => Op("remove", fragment, fragment?.containerId ?? 0, null);
		public FragmentTransaction Hide(Fragment fragment) => Op("hide", fragment, 0, null);
		public FragmentTransaction Show(Fragment fragment) => Op("show", fragment, 0, null);
		public FragmentTransaction Detach(Fragment fragment) => Op("detach", fragment, 0, null);
		public FragmentTransaction Attach(Fragment fragment) => Op("attach", fragment, 0, null);
		public FragmentTransaction AddToBackStack(string name)
		{
			addToBackStack = true;
			record.Name = name;
			return this;
		}

		/// <summary>
		/// Animations are ignored in this stub and the operations apply without them, whereas
		/// Android plays the given enter and exit animations when the transaction runs.
		/// </summary>
		public FragmentTransaction SetCustomAnimations(int enter, int exit) => this;
		public FragmentTransaction SetCustomAnimations(int enter, int exit, int popEnter, int popExit) => this;

		void Check()
		{
			if (committed)
				throw new Java.Lang.IllegalStateException("commit already called");
			committed = true;
			record.AddToBackStack = addToBackStack;
		}

		/// <summary>Schedules the transaction on the UI queue (it also runs when the host starts), as Android does.</summary>
		public int Commit()
		{
			Check();
			manager.Enqueue(record);
			return addToBackStack ? manager.BackStackEntryCount : -1;
		}

		public void CommitNow()
		{
			// This stub runs the record even after AddToBackStack was called and pushes it onto
			// the back stack, whereas Android's commitNow throws IllegalStateException for such a
			// transaction.
			Check();
			manager.Execute(record);
		}

		/// <summary>
		/// No saved-state check exists in this stub, so this is the same as CommitNow. On Android,
		/// only CommitNow throws once the host's state has been saved.
		/// </summary>
		public void CommitNowAllowingStateLoss() => CommitNow();
	}

	public class DialogFragment : Fragment, IDialogInterfaceOnDismissListener, IDialogInterfaceOnCancelListener
	{
		Dialog dialog;
		bool dismissed;

		public DialogFragment() { }
		public Dialog Dialog => dialog;
		/// <summary>
		/// Read only when the dialog is built in AfterViewCreated, so setting it later does not
		/// reach a dialog already created, whereas Android's setCancelable also updates a live
		/// dialog.
		/// </summary>
		public bool Cancelable { get; set; } = true;
		public bool ShowsDialog { get; set; } = true;
		public virtual Dialog OnCreateDialog(Bundle savedInstanceState) => new Dialog(Activity);
		public void Show(FragmentManager manager, string tag)
		{
			dismissed = false;
			manager.BeginTransaction().Add(this, tag).Commit();
		}

		public int Show(FragmentTransaction transaction, string tag)
		{
			dismissed = false;
			transaction.Add(this, tag);
			return transaction.Commit();
		}

		public virtual void Dismiss() => DismissInternal();
		public void DismissAllowingStateLoss() => DismissInternal();

		void DismissInternal()
		{
			if (dismissed)
				return;
			dismissed = true;
			dialog?.Dismiss();
			if (FragmentManager != null)
				FragmentManager.BeginTransaction().Remove(this).Commit();
		}

		public virtual void OnDismiss(IDialogInterface dialogInterface)
		{
			if (!dismissed)
				DismissInternal();
		}

		public virtual void OnCancel(IDialogInterface dialogInterface) { }
		internal override void AfterViewCreated(Bundle saved)
		{
			if (!ShowsDialog)
				return;
			dialog = OnCreateDialog(saved);
			if (View != null)
				dialog.SetContentView(View);
			dialog.SetCancelable(Cancelable);
			dialog.SetOnDismissListener(this);
			dialog.SetOnCancelListener(this);
		}

		internal override void OnStartedInternal() => dialog?.Show();
		internal override void OnStoppingInternal()
		{
			if (dialog != null && dialog.IsShowing && !IsRemoving)
				dialog.Hide();
		}

		internal override void OnDestroyingViewInternal()
		{
			if (dialog != null)
			{
				dismissed = true;
				dialog.Dismiss();
				dialog = null;
			}
		}
	}

	public class ListFragment() : Fragment
	{
		ListView list;


		public IListAdapter ListAdapter
		{
			get => list?.Adapter;
			set
			{
				EnsureList();
				list.Adapter = value;
			}
		}

		public ListView ListView => list;
		void EnsureList()
		{
			if (list == null)
				list = new ListView(Activity) { Id = Android.Resource.Id.List };
		}

		/// <summary>
		/// This stub's view is a bare ListView with the framework list id, whereas Android's
		/// ListFragment also builds a progress indicator and an empty-text view around the list.
		/// </summary>
		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			EnsureList();
			return list;
		}

		public override void OnViewCreated(View view, Bundle savedInstanceState)
		{
			list = view.FindViewById<ListView>(Android.Resource.Id.List) ?? list;
		}
	}

	public abstract class FragmentPagerAdapter : Android.Support.V4.View.PagerAdapter
	{
		readonly FragmentManager manager;
		protected FragmentPagerAdapter(FragmentManager fm)
		{
			manager = fm;
		}

		public abstract Fragment GetItem(int position);
		public virtual long GetItemId(int position) => position;
		static string Name(int viewId, long id) => "android:switcher:" + viewId + ":" + id;
		/// <summary>
		/// Each page commits its own transaction at once in this stub, whereas Android's
		/// FragmentPagerAdapter gathers attach, detach and add into one transaction that it commits
		/// in FinishUpdate.
		/// </summary>
		public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
		{
			var name = Name(container.Id, GetItemId(position));
			var f = manager.FindFragmentByTag(name);
			var t = manager.BeginTransaction();
			if (f != null && f.IsDetached)
				t.Attach(f);
			else if (f == null)
			{
				f = GetItem(position);
				t.AddInto(container, f, name);
			}
			t.CommitNowAllowingStateLoss();
			return f;
		}

		public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object)
		{
			manager.BeginTransaction().Detach((Fragment)@object).CommitNowAllowingStateLoss();
		}

		public override bool IsViewFromObject(View view, Java.Lang.Object @object) => ((Fragment)@object).View == view;
	}

	public class NotificationCompat
	{
		public class Builder : Java.Lang.Object
		{
			readonly Context context;
			readonly Notification notification = new Notification();
			public Builder(Context context)
			{
				this.context = context;
			}

			/// <summary>
			/// The channel id is ignored in this stub, whereas Android's builder stores it as the
			/// notification's channel.
			/// </summary>
			public Builder(Context context, string channelId) : this(context) { }
			public Builder SetContentTitle(string title)
			{
				notification.ContentTitle = title;
				return this;
			}

			public Builder SetContentText(string text)
			{
				notification.ContentText = text;
				return this;
			}

			public Builder SetSmallIcon(int icon)
			{
				notification.SmallIcon = icon;
				return this;
			}

			public Builder SetContentIntent(PendingIntent intent)
			{
				notification.ContentIntent = intent;
				return this;
			}

			public Builder AddAction(int icon, string title, PendingIntent intent)
			{
				// The icon is dropped here and only the title and intent are kept, whereas Android
				// keeps the icon with the action.
				notification.Actions.Add(title);
				notification.ActionIntents.Add(intent);
				return this;
			}

			public Builder SetAutoCancel(bool autoCancel)
			{
				notification.AutoCancel = autoCancel;
				return this;
			}

			public Notification Build() => notification;
		}
	}
}
