/*
 * Extends the support drawer toggle so each drawer callback first raises a matching C# event, with
 * its arguments packed into ActionBarDrawerEventArgs. Only then does the base behaviour run and
 * update the toolbar indicator.
 */
using Android.App;
using Android.Support.V4.Widget;
using Android.Support.V7.App;
using Android.Views;
using Toolbar = Android.Support.V7.Widget.Toolbar;

namespace GUIAndroid
{
	/// <summary>
	/// The drawer toggle of the app's toolbar, telling its listeners when the drawer moves.
	/// </summary>
	public class BcActionBarDrawerToggle : ActionBarDrawerToggle
	{
		public event ActionBarDrawerChangedEventHandler DrawerClosed;
		public event ActionBarDrawerChangedEventHandler DrawerOpened;
		public event ActionBarDrawerChangedEventHandler DrawerSlide;
		public event ActionBarDrawerChangedEventHandler DrawerStateChanged;

		public BcActionBarDrawerToggle(Activity activity, DrawerLayout drawerLayout, Toolbar toolbar, int openDrawerContentDescRes, int closeDrawerContentDescRes)
			: base(activity, drawerLayout, toolbar, openDrawerContentDescRes, closeDrawerContentDescRes)
		{
		}

		public override void OnDrawerClosed(View drawerView)
		{
			// Handlers run before the base call, and the null-conditional raise skips an event
			// with no subscribers.
			DrawerClosed?.Invoke(this, new ActionBarDrawerEventArgs { DrawerView = drawerView });
			base.OnDrawerClosed(drawerView);
		}

		public override void OnDrawerOpened(View drawerView)
		{
			DrawerOpened?.Invoke(this, new ActionBarDrawerEventArgs { DrawerView = drawerView });
			base.OnDrawerOpened(drawerView);
		}

		public override void OnDrawerSlide(View drawerView, float slideOffset)
		{
			// SlideOffset goes from 0 when closed to 1 when fully open.
			DrawerSlide?.Invoke(this, new ActionBarDrawerEventArgs { DrawerView = drawerView, SlideOffset = slideOffset });
			base.OnDrawerSlide(drawerView, slideOffset);
		}

		public override void OnDrawerStateChanged(int newState)
		{
			// Only NewState is set here. DrawerView and SlideOffset keep their defaults, so
			// handlers of this event get nothing useful from them.
			DrawerStateChanged?.Invoke(this, new ActionBarDrawerEventArgs { NewState = newState });
			base.OnDrawerStateChanged(newState);
		}
	}
}
