/*
 * Shows a titled dialog whose ListView lists prize tiers through PrizeDistributionAdapter, with a
 * close button that dismisses it. The tier list arrives only through the two-argument constructor,
 * so a fragment built any other way has a null list, and OnCreate dismisses it before the dialog
 * is built.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using static Core.BL.TotoItem;

namespace GUIAndroid.Screens
{
	public class PrizeDistributionDialogFragment : Android.Support.V4.App.DialogFragment
	{
		private ListView prizeListView;
		private string title;
		AlertDialog dialog;
		private List<WinList> winList;
		
		/// <summary>
		/// Leaves title and list null; OnCreate uses that null list to detect this path.
		/// </summary>
		public PrizeDistributionDialogFragment()
		{
		}
		
		public PrizeDistributionDialogFragment(string title, List<WinList> items)
		{
			this.title = title;
			winList = items;
		}
		
		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			// When recreated by the framework the tier list is not available, so close instead.
			if (winList == null)
			{
				// Turned off before dismissing so no dialog is built around the null list.
				ShowsDialog = false;
				DismissAllowingStateLoss();
			}
		}
		
		public override Dialog OnCreateDialog(Bundle savedInstanceState)
		{
			View view = null;
			AlertDialog.Builder builder = new AlertDialog.Builder(Activity)
				.SetTitle(title)
				.SetPositiveButton(GetString(Resource.String.close), Close_ClickHandler);
			// Inflated without a parent because SetView hands the view to the AlertDialog.
			view = Activity.LayoutInflater.Inflate(Resource.Layout.PrizeDistributionLayout, null);
			prizeListView = view.FindViewById<ListView>(Resource.Id.prizeDistributionListView);
			prizeListView.Adapter = new PrizeDistributionAdapter(Activity, winList);
			builder.SetView(view);
			dialog = builder.Create();
			
			return dialog;
		}
		
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}
		
		/// <summary>
		/// Dismisses through the fragment, so the fragment is removed along with its dialog.
		/// </summary>
		private void Close_ClickHandler(object sender, DialogClickEventArgs e)
		{
			Dismiss();
		}
	}
}
