/*
 * Shows a confirmation after a withdraw request. The amount, message and status come from the
 * starting Intent, or from saved state when the activity is recreated. The screen shows the amount
 * with a currency symbol and the message, and closes with Result.Ok when OK is pressed.
 */
using Android.App;
using Android.OS;
using Android.Widget;
using Core;
using Core.BL.Managers;
using Core.Utils;
using Core.DL;

namespace GUIAndroid.Screens
{
	/// <summary>
	/// The listed configuration changes do not recreate the activity, so rotation or keyboard
	/// changes keep the fields without a restore.
	/// </summary>
	[Activity(Label = "", ConfigurationChanges = Android.Content.PM.ConfigChanges.KeyboardHidden |
											     Android.Content.PM.ConfigChanges.Orientation |
											     Android.Content.PM.ConfigChanges.ScreenSize)]
	public class WithdrawRequestCreated : AuthorizationRequiredActivity
	{
		private Button btnOk;
		private double amount;
		private string message;
		private string status;

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			SetContentView(Resource.Layout.sliding_menu_container);
			SetSlidingMenuView(Resource.Layout.withdraw_request_created);
			CreateSlidingMenu(Resource.String.withdraw_request_created_title);

			btnOk = FindViewById<Button>(Resource.Id.btnOk);
			btnOk.Click += btnOk_Click;

			// A non-null bundle means the activity is being recreated, so the values saved in
			// OnSaveInstanceState are used instead of the Intent extras.
			if (bundle != null)
			{
				Logging.Log("WithdrawRequestCreated: restoring state");
				amount = bundle.GetDouble(Constants.WITHDRAW_AMOUNT);
				message = bundle.GetString(Constants.MESSAGE);
				status = bundle.GetString(Constants.WITHDRAW_STATUS);
			}
			else
			{
				// A missing amount extra becomes 0, and an empty or missing status is replaced by
				// the default status string.
				amount = this.Intent.GetDoubleExtra(Constants.WITHDRAW_AMOUNT, 0d);
				message = this.Intent.GetStringExtra(Constants.WITHDRAW_MESSAGE);
				status = this.Intent.GetStringExtra(Constants.WITHDRAW_STATUS);
				if (string.IsNullOrEmpty(status))
				{
					status = GetString(Resource.String.withdraw_request_status_default);
				}
			}

			string currencySymbol;
			Utils.TryGetCurrencySymbolByCode(LanguageMapper.CurrentLanguage, AuthorizationManager.accountInfo.IdType, out currencySymbol);
			// Amount label, the double as formatted by default, then the symbol, e.g. 250.5 shows
			// "label 250.5 symbol".
			FindViewById<TextView>(Resource.Id.tvAmount).Text = string.Format("{0} {1} {2}", GetString(Resource.String.amount), amount, currencySymbol);
			FindViewById<TextView>(Resource.Id.tvMessage).Text = message;
		}

		protected override void OnSaveInstanceState(Bundle outState)
		{
			Logging.Log("WithdrawRequestCreated: saving state");
			base.OnSaveInstanceState(outState);
			outState.PutDouble(Constants.WITHDRAW_AMOUNT, amount);
			outState.PutString(Constants.MESSAGE, message);
			outState.PutString(Constants.WITHDRAW_STATUS, status);
		}

		protected override void OnResume()
		{
			base.OnResume();
			SetAnalyticsScreen("Withdraw request created");
		}

		private void btnOk_Click(object sender, System.EventArgs e)
		{
			SetResult(Result.Ok);
			Finish();
		}
	}
}
