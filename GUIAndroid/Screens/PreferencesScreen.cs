/*
 * Shows the app's settings from an XML preference resource, removing the referral category and the
 * Tor checkbox from the screen when they are present. Stopping the screen turns off the Tor proxy
 * unless the stored useTor value is true. Resuming applies the keepScreenOn setting to the window.
 * SetSegmentsList fills a list preference from SegmentsManager's segments.
 */
using System.Linq;

using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Preferences;
using Android.Views;
using Android.Widget;

using Core.BL.Managers;

namespace GUIAndroid.Screens {
    [Activity (Label = "", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.KeyboardHidden | ConfigChanges.ScreenSize)]
    public class PreferencesScreen : PreferenceActivity {
        protected override void OnCreate(Bundle bundle) {
            base.OnCreate(bundle);
            ListView.SetBackgroundColor (Color.White);
            Title = GetString (Resource.String.LBL_OptionsHeader);
            AddPreferencesFromResource (Resource.Xml.Preferences);
            // The using blocks dispose the managed wrappers after removal; a missing key yields
            // null and is skipped.
            using (var m = (PreferenceCategory) FindPreference ("SwitchReferral")) {
                if (m != null) {
                    PreferenceScreen.RemovePreference (m);
                    }
                }
            using (var n = (CheckBoxPreference) FindPreference ("useTor")) {
                if (n != null) {
                    PreferenceScreen.RemovePreference (n);
                    }
                }
            }

        public override void OnBackPressed () {
            base.OnBackPressed ();
            OverridePendingTransition (Resource.Animation.Slide_in_shake, Resource.Animation.Slide_out_shake);
            }

        protected static void SetSegmentsList (ListPreference lp) {
            // Entries and values come from the same sequence in the same order, so entry i names
            // the segment whose id is value i.
            lp.SetEntries(SegmentsManager.Segments.Select(s => s.Name).ToArray());
            lp.SetEntryValues(SegmentsManager.Segments.Select(s => s.Id.ToString()).ToArray());
            lp.SetDefaultValue(SegmentsManager.ActiveSegment.Id.ToString());
            // IndexOf returns -1 when the active segment is not in the list, and then no index is
            // selected.
            var index = SegmentsManager.Segments.IndexOf(SegmentsManager.ActiveSegment);
            if (index >= 0) {
                lp.SetValueIndex(index);
                }
            }

        protected override void OnStop () {
            base.OnStop ();
            // A missing useTor key reads as false, which also disables the proxy.
            if (!PreferenceManager.GetDefaultSharedPreferences (this).GetBoolean ("useTor", false)) {
                Core.DL.BaseSource.DisableTorProxy ();
                }
            }

        protected override void OnResume () {
            base.OnResume ();
            if (PreferenceManager.GetDefaultSharedPreferences (this).GetBoolean ("keepScreenOn", false)) {
                Window.AddFlags (WindowManagerFlags.KeepScreenOn);
            } else {
                Window.ClearFlags (WindowManagerFlags.KeepScreenOn);
            }
        }
        }
    }
