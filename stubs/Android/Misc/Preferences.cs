// Stand-in for Android.Preferences of Mono.Android: PreferenceActivity reads Resources/xml/<name>.xml into a
// preference tree and shows it as rows of a ListView (a check box per CheckBoxPreference, a choice dialog per
// ListPreference) bound to the default shared preferences; PreferenceManager.GetDefaultSharedPreferences.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.StandIn;
using Android.Views;
using Android.Widget;

namespace Android.Preferences
{
	public static class PreferenceManager
	{
		public static ISharedPreferences GetDefaultSharedPreferences(Context context) =>
			context.GetSharedPreferences(context.PackageName + "_preferences", FileCreationMode.Private);
	}

	public class Preference : Java.Lang.Object
	{
		public Preference(Context context)
		{
			Context = context;
		}

		public Context Context { get; }
		public string Key { get; set; }
		public string Title { get; set; }
		public string Summary { get; set; }
		public bool Enabled { get; set; } = true;
		internal object DefaultValue;
		internal PreferenceGroup Parent;

		public void SetDefaultValue(Java.Lang.Object defaultValue) => DefaultValue = Java.Lang.Object.Unbox(defaultValue);

		internal ISharedPreferences Store => PreferenceManager.GetDefaultSharedPreferences(Context);

		public override string ToString() => GetType().Name + " " + Key + " \"" + Title + "\"";
	}

	public class PreferenceGroup : Preference
	{
		readonly List<Preference> children = new List<Preference>();

		public PreferenceGroup(Context context) : base(context)
		{
		}

		public bool AddPreference(Preference preference)
		{
			preference.Parent = this;
			children.Add(preference);
			return true;
		}

		public bool RemovePreference(Preference preference)
		{
			var removed = children.Remove(preference) || children.OfType<PreferenceGroup>().Any(g => g.RemovePreference(preference));
			(Context as PreferenceActivity)?.Refresh();
			return removed;
		}

		public Preference FindPreference(string key)
		{
			foreach (var c in children)
			{
				if (c.Key == key)
					return c;
				if (c is PreferenceGroup g && g.FindPreference(key) is Preference p)
					return p;
			}
			return null;
		}

		internal IEnumerable<Preference> Children => children;
	}

	public class PreferenceScreen : PreferenceGroup
	{
		public PreferenceScreen(Context context) : base(context)
		{
		}
	}

	public class PreferenceCategory : PreferenceGroup
	{
		public PreferenceCategory(Context context) : base(context)
		{
		}
	}

	public abstract class TwoStatePreference : Preference
	{
		protected TwoStatePreference(Context context) : base(context)
		{
		}

		public bool Checked
		{
			get => Store.GetBoolean(Key, DefaultValue is bool b ? b : DefaultValue is string s && s == "true");
			set => Store.Edit().PutBoolean(Key, value).Commit();
		}
	}

	public class CheckBoxPreference : TwoStatePreference
	{
		public CheckBoxPreference(Context context) : base(context)
		{
		}
	}

	public abstract class DialogPreference : Preference
	{
		protected DialogPreference(Context context) : base(context)
		{
		}
	}

	public class EditTextPreference : DialogPreference
	{
		public EditTextPreference(Context context) : base(context)
		{
		}

		public string Text
		{
			get => Store.GetString(Key, DefaultValue as string);
			set => Store.Edit().PutString(Key, value).Commit();
		}
	}

	public class ListPreference : DialogPreference
	{
		string[] entries = new string[0];
		string[] entryValues = new string[0];

		public ListPreference(Context context) : base(context)
		{
		}

		public void SetEntries(string[] value) => entries = value ?? new string[0];

		public void SetEntryValues(string[] value) => entryValues = value ?? new string[0];

		public string[] GetEntries() => entries;

		public string Value
		{
			get => Store.GetString(Key, DefaultValue as string);
			set => Store.Edit().PutString(Key, value).Commit();
		}

		public void SetValueIndex(int index) => Value = entryValues[index];

		public int FindIndexOfValue(string value) => Array.IndexOf(entryValues, value);

		public string Entry
		{
			get
			{
				var i = FindIndexOfValue(Value);
				return i >= 0 && i < entries.Length ? entries[i] : null;
			}
		}
	}

	public class PreferenceActivity : ListActivity
	{
		PreferenceScreen screen;

		public PreferenceScreen PreferenceScreen => screen ?? (screen = new PreferenceScreen(this));

		/// <summary>Reads Resources/xml/&lt;name&gt;.xml (NotFoundException when missing) into the preference tree.</summary>
		public void AddPreferencesFromResource(int preferencesResId)
		{
			var xml = ResourceTable.LoadXml("xml", preferencesResId);
			Fill(PreferenceScreen, xml);
			Refresh();
		}

		void Fill(PreferenceGroup group, XElement xml)
		{
			foreach (var e in xml.Elements())
			{
				var a = new XmlAttributeSet(e);
				Preference p;
				switch (e.Name.LocalName)
				{
					case "PreferenceCategory":
						p = new PreferenceCategory(this);
						break;
					case "PreferenceScreen":
						p = new PreferenceScreen(this);
						break;
					case "CheckBoxPreference":
					case "SwitchPreference":
						p = new CheckBoxPreference(this);
						break;
					case "ListPreference":
						var lp = new ListPreference(this);
						if (a.Get("entries") != null)
							lp.SetEntries(Resources.GetStringArray(ResourceTable.ResolveReference(a.Get("entries"))));
						if (a.Get("entryValues") != null)
							lp.SetEntryValues(Resources.GetStringArray(ResourceTable.ResolveReference(a.Get("entryValues"))));
						p = lp;
						break;
					case "EditTextPreference":
						p = new EditTextPreference(this);
						break;
					default:
						p = new Preference(this);
						break;
				}
				p.Key = a.Get("key");
				p.Title = a.Get("title") != null ? a.GetText("title") : null;
				p.Summary = a.Get("summary") != null ? a.GetText("summary") : null;
				p.DefaultValue = a.Get("defaultValue");
				if (p is CheckBoxPreference && p.DefaultValue is string d)
					p.DefaultValue = d == "true";
				group.AddPreference(p);
				if (p is PreferenceGroup g)
					Fill(g, e);
			}
		}

		public Preference FindPreference(string key) => PreferenceScreen.FindPreference(key);

		internal void Refresh() => ListAdapter = new PreferencesAdapter(this, Flatten(PreferenceScreen).ToList());

		static IEnumerable<Preference> Flatten(PreferenceGroup g)
		{
			foreach (var c in g.Children)
			{
				yield return c;
				if (c is PreferenceGroup sub)
					foreach (var x in Flatten(sub))
						yield return x;
			}
		}

		sealed class PreferencesAdapter : BaseAdapter
		{
			readonly Context context;
			readonly List<Preference> items;

			public PreferencesAdapter(Context context, List<Preference> items)
			{
				this.context = context;
				this.items = items;
			}

			public override int Count => items.Count;
			public override Java.Lang.Object GetItem(int position) => items[position];
			public override long GetItemId(int position) => position;

			public override View GetView(int position, View convertView, ViewGroup parent)
			{
				var p = items[position];
				switch (p)
				{
					case CheckBoxPreference cb:
						var box = new CheckBox(context) { Text = p.Title, Enabled = p.Enabled };
						box.Checked = cb.Checked;
						box.CheckedChange += (s, e) => cb.Checked = e.IsChecked;
						return box;
					case ListPreference lp:
						var row = new TextView(context) { Text = p.Title + ": " + (lp.Entry ?? p.Summary) };
						row.Click += (s, e) => new AlertDialog.Builder(context)
							.SetTitle(p.Title)
							.SetSingleChoiceItems(lp.GetEntries(), lp.FindIndexOfValue(lp.Value), (d, a) =>
							{
								lp.SetValueIndex(a.Which);
								row.Text = p.Title + ": " + lp.Entry;
								((IDialogInterface)d).Dismiss();
							})
							.Show();
						return row;
					default:
						return new TextView(context) { Text = p.Title };
				}
			}
		}
	}
}

namespace Android.App
{
	public class ListActivity : Activity
	{
		ListView list;

		public ListView ListView
		{
			get
			{
				if (list == null)
				{
					list = new ListView(this) { Id = Android.Resource.Id.List };
					SetContentView(list);
				}
				return list;
			}
		}

		public IListAdapter ListAdapter
		{
			get => ListView.Adapter;
			set => ListView.Adapter = value;
		}
	}
}
