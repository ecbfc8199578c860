/*
 * Hosts a scores event list fragment, tagged "Main", and pushes sport-type and date filter
 * fragments over it. The filter fragments call back through the two explicit interface
 * implementations. Several of these callbacks set the Main fragment's DoNotRefetchData flag before
 * popping back with OnBackPressed. The known sport types live in m_SportTypes. They are saved to
 * the bundle as parallel id and name arrays and rebuilt from them in OnCreate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Core.BL;

namespace GUIAndroid.Screens
{
	[Activity(Label = "", ConfigurationChanges = Android.Content.PM.ConfigChanges.KeyboardHidden | Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
	public class ScoresScreen : CommonFragmentScreen, IFilterableBySportTypes, IFilterableByDate
	{
		/// <summary>
		/// Stays null until the first sport filter request or a restore. After that it holds the
		/// merged known types, narrowed to the latest selection.
		/// </summary>
		SportType[] m_SportTypes;
		DateTime    m_Date;

		protected override void OnCreate(Android.OS.Bundle bundle)
		{
			base.OnCreate(bundle);
			SetContentView(Resource.Layout.FragmentTabsActivity);
			CreateSlidingMenu(Resource.Id.clickable_title);
			SetSlidingMenuView(Resource.Layout.TopMenu);

			if (bundle != null)
			{
				// These are the arrays written by OnSaveInstanceState. They are paired by index
				// and used only when both exist and have equal length; otherwise m_SportTypes
				// stays null.
				var sport_ids   = bundle.GetLongArray("sport_ids");
				var sport_names = bundle.GetStringArray("sport_names");

				if (sport_ids   != null &&
					sport_names != null &&
					sport_ids.Count() == sport_names.Count())
				{
					var sport_types = new List<SportType>();
					for (int i = 0; i < sport_ids.Length; i++)
					{
						var tmp = sport_ids[i];
						sport_types.Add(new SportType(tmp, sport_names[i]));
					}
					m_SportTypes = sport_types.ToArray();
				}
			}

            // The list is installed only when no filter fragment is on the back stack. A fragment
            // already tagged "Main" is reused; otherwise a new list starts at today's date.
            if (SupportFragmentManager.BackStackEntryCount == 0)
            {
                ScoresEventsListFragment container = SupportFragmentManager.FindFragmentByTag("Main") as ScoresEventsListFragment;
                if (container == null)
                {
                    container = ScoresEventsListFragment.NewInstance(DateTime.Today);
                }
                SwitchScreens(container, false, true, "Main");
            }		
		}

        protected override void OnClickableTitleClicked(object sender, EventArgs e)
        {
            if (SupportFragmentManager.Fragments != null)
            {
                Android.Support.V4.App.Fragment fragment = SupportFragmentManager.Fragments.Last();
                // When a filter screen is on top, leaving through the title marks the list the
                // same way the cancel callbacks do.
                if (fragment is FilterBySportTypeFragment || fragment is DateSelectFragment)
                {
                    ScoresEventsListFragment container = SupportFragmentManager.FindFragmentByTag("Main") as ScoresEventsListFragment;
                    if(container != null)
                    container.DoNotRefetchData = true;
                }
            }
            base.OnClickableTitleClicked(sender, e);
        }

		#region IFilterableByDate
		void IFilterableByDate.ShowFilterRequested(DateTime initial_date, DateTime maxDate)
		{      
            ScoresEventsListFragment events_list_fragment = SupportFragmentManager.FindFragmentByTag("Main") as ScoresEventsListFragment;
            if (events_list_fragment != null)
				events_list_fragment.DoNotRefetchData = true;

			// This is remembered so OnFilterChanged can tell whether the date really changed.
			m_Date = initial_date;
            TriggerAnalyticsEvent(GAService.GAEventCategory.DataFiltering, Resources.GetString(Resource.String.GA_Action_DateSelect));
            SwitchScreens(DateSelectFragment.NewInstance(m_Date, maxDate), true, false);
		}

		void IFilterableByDate.OnFilterChanged(DateTime initial_date)
		{
            ScoresEventsListFragment events_list_fragment = SupportFragmentManager.FindFragmentByTag("Main") as ScoresEventsListFragment;
			if (events_list_fragment != null)
			{
				// For example, picking the date already shown sets the flag true, while picking
				// another day sets it false. m_Date is updated only when the list fragment exists.
				events_list_fragment.DoNotRefetchData = initial_date == m_Date;
				events_list_fragment.setDate(initial_date);
				m_Date = initial_date;
			}
			OnBackPressed();
		}


		void IFilterableByDate.OnFilterCanceled()
		{
			OnBackPressed();
		}
		#endregion IFilterableByDate

		#region IFilterableBySportTypes
		void IFilterableBySportTypes.ShowFilterRequested(SportType[] availableSportTypes, long[] selectedSportTypes)
		{      
			if (m_SportTypes == null)
				m_SportTypes = availableSportTypes;

			else
			{
				// Available types come first, so GroupBy on Id keeps their entry for a duplicate
				// id, and stored types missing from the list are kept. For example, available
				// {1,2} with stored {2,3} gives {1,2,3}, with 2 taken from available.
				m_SportTypes = availableSportTypes
					.Concat(m_SportTypes)
                    .GroupBy(st => st.Id).Select(g => g.First()).ToArray();
			}

			FilterBySportTypeFragment sports_filter_fragment = FilterBySportTypeFragment.NewInstance(m_SportTypes, selectedSportTypes);
            TriggerAnalyticsEvent(GAService.GAEventCategory.DataFiltering, Resources.GetString(Resource.String.GA_Action_SportSelect));
			SwitchScreens(sports_filter_fragment, true, false);
		}

		void IFilterableBySportTypes.OnFilterChanged(long[] selected)
		{
			ScoresEventsListFragment events_list_fragment = SupportFragmentManager.FindFragmentByTag("Main") as ScoresEventsListFragment;
			if (events_list_fragment != null)
			{
				events_list_fragment.DoNotRefetchData = true;
				events_list_fragment.SetFilter(selected);
			}
				
			// Keeps only the selected ids, so an empty selection leaves an empty array.
			m_SportTypes = m_SportTypes.Where(x => selected.Contains(x.Id)).ToArray();
			OnBackPressed();
		}

		void IFilterableBySportTypes.OnFilterCanceled()
		{
			ScoresEventsListFragment events_list_fragment = SupportFragmentManager.FindFragmentByTag("Main") as ScoresEventsListFragment;
			if (events_list_fragment != null)
				events_list_fragment.DoNotRefetchData = true;

			OnBackPressed();
		}
		#endregion IFilterableBySportTypes

		protected override void OnResume()
		{
			base.OnResume();
			HighlightItem(MenuItemId.LiveScores);
		}

		protected override void OnSaveInstanceState(Android.OS.Bundle outState)
		{
			base.OnSaveInstanceState(outState);

			// Nothing is written while the types are null, so OnCreate then finds no arrays.
			if (m_SportTypes != null)
			{
				outState.PutLongArray("sport_ids", m_SportTypes.Select(x => x.Id).ToArray());
				outState.PutStringArray("sport_names", m_SportTypes.Select(x => x.Name).ToArray());
			}
		}
	}
}
