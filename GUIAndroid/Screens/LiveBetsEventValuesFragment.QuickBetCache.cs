/*
 * Adds a tapped bet to the cart from the live event values screen and caches that screen's sport
 * event. QuickBetAsync sends unauthorized users to the authorization screen and replaces any
 * earlier quick-bet token. While isGoneToBackground is set, it asks for confirmation in a yes/no
 * dialog; otherwise it adds the bet behind a progress dialog and reports the result.
 * ReadSavedEventsAsync and SaveEventsAsync share savedEvent and dataTimestamp: a read clears the
 * timestamp, and a save writes only once something has set it again.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Support.V7.App;
using Android.Text;
using Android.Views;
using Android.Widget;
using Core.BL;
using Core.BL.Managers;
using Core.Utils;
using Core.DAL;
using Core.DL;
using AlertDialog = Android.Support.V7.App.AlertDialog;
using Fragment = Android.Support.V4.App.Fragment;

namespace GUIAndroid.Screens
{
	public partial class LiveBetsEventValuesFragment : LiveFragment
	{
		private SportEvent savedEvent;
		private DateTime? dataTimestamp = null;


		private CancellationTokenSource quickBetCancellationTokenSource = null;

		private async Task QuickBetAsync(BetCoefficient clickedBet)
		{
			if (!AuthorizationManager.IsAuthorized)
			{
				var intent = new Intent(this.Activity, typeof(AuthorizationScreen));
				this.StartActivity(intent);
				this.Activity.OverridePendingTransition(Resource.Animation.abc_fade_in, Resource.Animation.abc_fade_out);
				return;
			}

			// Cancelling the previous source makes an earlier call still awaiting the cart drop
			// its result at the post-await check, so only the latest tap shows feedback.
			if (this.quickBetCancellationTokenSource != null)
			{
				this.quickBetCancellationTokenSource.Cancel();
				this.quickBetCancellationTokenSource = null;
			}
			this.quickBetCancellationTokenSource = new CancellationTokenSource();

			var cancelationToken = this.quickBetCancellationTokenSource.Token;

			String currencySymbol;
			Utils.TryGetCurrencySymbolByCode(LanguageMapper.CurrentLanguage, AuthorizationManager.accountInfo.IdType, out currencySymbol);

			var name = String.Join($",", BetsManager.GetSymbolicRepresentation(clickedBet));

			if (this.isGoneToBackground)
			{
				// The dialog hands ConfirmQuickBet the token captured for this call, so a later
				// tap can still supersede it.
				this.quickBetConfirmation = new AlertDialog.Builder(this.Activity)
					.SetPositiveButton(this.GetString(Resource.String.YesStr), (_, __) => this.ConfirmQuickBet(cancelationToken, clickedBet))
					.SetNegativeButton(this.GetString(Resource.String.NoStr), (_, __) => { })
					.SetMessage(Html.FromHtml(String.Format(Strings.AddToCartPrompt, name, String.Format(this.GetString(Resource.String.EuroBetPromptFormat), this.accountIdTypeStr, currencySymbol, clickedBet.Value))))
					.SetTitle(Resource.String.BetAdvice)
					.Show();

				return;
			}

			var progressDialog = ProgressDialog.Show(this.Activity, this.GetString(Resource.String.Confirm), this.GetString(Resource.String.Loading), true);

			// The request gets CancellationToken.None, so it is never cancelled itself; the token
			// only decides whether the outcome is shown.
			var result = await Core.BL.Managers.CartManager.HybridCartAddItemTaskAsync(CancellationToken.None, clickedBet, 1L, LanguageMapper.CurrentLanguage);

			progressDialog.Dismiss();

			// During the await the fragment may have been detached, superseded by a newer tap, or
			// hidden.
			if (this.Activity == null || cancelationToken.IsCancellationRequested || !this.isVisible)
			{
				return;
			}

			if (result.Error == null)
			{
				Snackbar.Make(this.View, String.Format(this.GetString(Resource.String.BetAddedToCartFormat), name, clickedBet.Value), Snackbar.LengthLong)
					.SetAction(this.GetString(Resource.String.ShowCart), (x) => this.OnCartClicked(x, null))
					.Show();
			}
			else
			{
				var activity = this.Activity as SlidingMenuActivity;
				if (activity == null) return;

				// Retry re-runs the whole method, including the authorization check and a fresh
				// token.
				activity.ShowErrorDetails(Resource.String.BetTransaction, result.Error, async () => await this.QuickBetAsync(clickedBet));
			}
		}

		private async Task ReadSavedEventsAsync()
		{
			try
			{
				// The cutoff passed is 300 seconds before the current UTC time.
				var sportEvent = await CachingManager.GetData<SportEvent>(CachingManager.LiveEventValuesScreenKey, DateTime.UtcNow.AddSeconds(-300));
				if (sportEvent != null)
					this.savedEvent = sportEvent;
			}
			catch (Exception e)
			{
				System.Console.WriteLine(String.Format("{0} {1}", e.Message, e.StackTrace));
			}
			finally
			{
				// Runs even when the read throws, so a save after any read is skipped until
				// dataTimestamp is set again.
				this.dataTimestamp = null;
			}
		}

		private async Task SaveEventsAsync()
		{
			try
			{
				if (this.dataTimestamp != null)
					await CachingManager.PutData(this.savedEvent, CachingManager.LiveEventValuesScreenKey, this.dataTimestamp.Value);
			}
			catch (Exception e)
			{
				System.Console.WriteLine(String.Format("{0} {1}", e.Message, e.StackTrace));
			}
		}
	}
}
