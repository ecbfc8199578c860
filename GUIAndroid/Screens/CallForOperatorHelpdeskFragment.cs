/*
 * Checks whether helpdesk operators are available each time the fragment resumes or its refresh
 * menu item is chosen, and passes the answer to the hosting activity. A loading state is shown
 * during the call. Each call's cancellation token goes into the inherited ctsList, and the refresh
 * item is adjusted before and after the call.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Runtime;

using Core;
using Core.BL;
using Core.BL.Managers;
using Core.DL;
using Core.Resources;
using static Core.Logging;
using Core.Utils;

namespace GUIAndroid.Screens
{
	public class CallForOperatorHelpdeskFragment : CommonHelpdeskFragment
	{
		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			// Keeps this fragment instance across configuration changes, so fields such as ctsList
			// survive them.
			RetainInstance = true;
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			HasOptionsMenu = true;

			return inflater.Inflate(Resource.Layout.fragment_call_for_operator_helpdesk, container, false);
		}

		protected async Task CallOperators()
		{
			if (ClearAsyncOperations())
				return;

			var cts = new CancellationTokenSource();
			ctsList.Add(cts);

			AdjustRefreshMenuItem();
			ShowLoading();
			var result = await HelpdeskManager.CallOperatorsTaskAsync(cts.Token, LanguageMapper.CurrentLanguage);

			HideLoading();

			// Only a token that was not cancelled is removed here; a cancelled one stays in
			// ctsList.
			if (!cts.Token.IsCancellationRequested)
				ctsList.Remove(cts);

			AdjustRefreshMenuItem();

			OnCallOperatorsCompleted(result);
		}

		protected void OnCallOperatorsCompleted(HelpdeskManager.CallOperatorsCompletedEventArgs args)
		{
			// The await can finish after the fragment is detached, leaving Activity null, so the
			// result is dropped.
			if (Activity == null)
				return;

			if (args.Error != null)
			{
				(Activity as SlidingMenuActivity).ShowErrorDetails(Resource.String.call_operator_error, args.Error, null);
				return;
			}

			(Activity as IOperatorsCheckListener).CallForOperatorsCompleted(args.IsOperatorsAvailable);
		}

		public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
		{
			inflater.Inflate(Resource.Menu.fragment_refresh, menu);

			refreshMenuItem = menu.FindItem(Resource.Id.refresh);

			base.OnCreateOptionsMenu(menu, inflater);
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			var id = item.ItemId;

			switch (id)
			{
				case Resource.Id.refresh:
					Activity.RunOnUiThread(async () => await CallOperators());

					return true;
			}

			return base.OnOptionsItemSelected(item);
		}

		public override async void OnResume()
		{
			base.OnResume();

			await CallOperators();
		}

		public override void OnAttach(Android.Content.Context context)
		{
			base.OnAttach(context);

			// Refusing any other host at attach time means the IOperatorsCheckListener cast in
			// OnCallOperatorsCompleted has a target.
			if (!(context is IOperatorsCheckListener))
				throw new NotImplementedException(Strings.Instance.GetString("operatorsCheckListenerImplementedError"));
		}
	}
}
