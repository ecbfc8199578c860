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

	public class Preference(Context context) : Java.Lang.Object
	{
		public Context Context { get; } = context;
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

	public class PreferenceGroup(Context context) : Preference(context)
	{
		readonly List<Preference> children = new List<Preference>();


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

	public class PreferenceScreen(Context context) : PreferenceGroup(context);
	public class PreferenceCategory(Context context) : PreferenceGroup(context);
	public abstract class TwoStatePreference(Context context) : Preference(context)
	{
		public bool Checked
		{
			get => Store.GetBoolean(Key, DefaultValue is bool b ? b : DefaultValue is string s && s == "true");
			set => Store.Edit().PutBoolean(Key, value).Commit();
		}
	}

	public class CheckBoxPreference(Context context) : TwoStatePreference(context);
	public abstract class DialogPreference(Context context) : Preference(context);
	public class EditTextPreference(Context context) : DialogPreference(context)
	{
		public string Text
		{
			get => Store.GetString(Key, DefaultValue as string);
			set => Store.Edit().PutString(Key, value).Commit();
		}
	}

	public class ListPreference(Context context) : DialogPreference(context)
	{
		string[] entries = new string[0];
		string[] entryValues = new string[0];


		public void SetEntries(string[] value) => entries = value ?? new string[0];
		public void SetEntryValues(string[] value) => entryValues = value ?? new string[0];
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
					// A SwitchPreference element becomes a CheckBoxPreference in this stub and
					// shows as a check box, unlike Android, which inflates a SwitchPreference.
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
						// Any other element, a custom preference class included, becomes a plain
						// Preference here. Android inflates the class that the element names and
						// throws an InflateException when it cannot find it.
						p = new Preference(this);
						break;
				}
				p.Key = a.Get("key");
				p.Title = a.Get("title") != null ? a.GetText("title") : null;
				p.Summary = a.Get("summary") != null ? a.GetText("summary") : null;
				// In this stub the default only serves as a fallback on read and is never written
				// to the store. Android persists it when the preference is attached and its key is
				// missing.
				p.DefaultValue = a.Get("defaultValue");
				if (p is CheckBoxPreference && p.DefaultValue is string d)
					p.DefaultValue = d == "true";
				group.AddPreference(p);
				if (p is PreferenceGroup g)
					Fill(g, e);
			}
		}

		public Preference FindPreference(string key) => PreferenceScreen.FindPreference(key);

		protected override void OnResume()
		{
			base.OnResume();
			Refresh();
		}

		/// <summary>Shows the preferences as rows: a check box per CheckBoxPreference (bound to its value), a text row otherwise.</summary>
		internal void Refresh()
		{
			ListView.RemoveAllViews();
			ListView.ItemClick -= OnRowClick;
			ListView.ItemClick += OnRowClick;
			foreach (var p in Flatten(PreferenceScreen))
			{
				if (p is CheckBoxPreference cb)
				{
					var box = new CheckBox(this) { Text = p.Title, Enabled = p.Enabled };
					box.Checked = cb.Checked;
					box.CheckedChange += (s, e) => cb.Checked = e.IsChecked;
					ListView.AddView(box);
				}
				else
					ListView.AddView(new TextView(this) { Text = p.Title + (p is ListPreference lp && lp.Entry != null ? ": " + lp.Entry : "") });
			}
		}

		/// <summary>A tap on a check box's row turns it over, as on Android.</summary>
		void OnRowClick(object sender, AdapterView.ItemClickEventArgs e)
		{
			// Only check boxes react to a tap here: a ListPreference or EditTextPreference row
			// opens no dialog, unlike Android, which shows its choice or text dialog.
			if (e.View is CheckBox box && box.Enabled)
				box.Checked = !box.Checked;
		}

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
