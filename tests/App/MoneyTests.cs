/*
 * Checks the money flows of a signed-in account on the phone: a withdrawal created, listed and
 * cancelled, the payment links that open a deposit or the operations list, and a withdrawal form
 * that stays closed while the card is empty. Each test signs in directly through
 * AuthorizationManager on the app's UI thread instead of the sign-in screen. It then drives the
 * screens with commands and fills the numbered form fields through Fill.
 */
using System.Linq;
using System.Threading.Tasks;
using Android.StandIn;
using Core.BL.Managers;
using Xunit;

namespace Tests.App
{
	public class MoneyTests
	{
		[Fact]
		public async Task AWithdrawalRequestedOnThePhoneIsListedAndCancelled()
		{
			await using (var phone = await OnThePhone.StartAsync())
			{
				// The session must exist before the Withdraw drawer item opens a form for the
				// account.
				await SignInAsync();
				var form = phone.Run("menu home", "item drawerlistView Withdraw", "item PaymentSystems 0", "screen");
				// The amount 10 goes to the first field and the card number to the second.
				Fill("10", "1234567812345678");
				var created = phone.Run("tap buttonNext", "screen");
				// Closes the created request and opens the withdrawals list, where the request
				// shows as Pending with a cancel button.
				var listed = phone.Run("tap btnOk", "back", "menu home", "item drawerlistView Withdrawals", "screen");
				var cancelled = phone.Run("tap cancelBtn", "screen");

				Assert.StartsWith("GUIAndroid.Screens.CommonWithdrawForm", form);
				Assert.Contains("GUIAndroid.Screens.WithdrawRequestCreated", created);
				Assert.Contains("TextView #tvAmount \"Amount 10 \"", created);
				Assert.Contains("TextView #statusTextView \"Pending\"", listed);
				Assert.Contains("ImageButton #cancelBtn", listed);
				Assert.Contains("TextView #statusTextView \"Canceled\"", cancelled);
				Assert.DoesNotContain("ImageButton #cancelBtn", cancelled);
				Assert.DoesNotContain("error:", form + created + listed + cancelled);
			}
		}

		[Fact]
		public async Task ThePaymentLinksLandOnTheCreatedDepositAndOnTheOperationsByDate()
		{
			await using (var phone = await OnThePhone.StartAsync())
			{
				await SignInAsync();
				// Leaves the app first, then opens the success link, whose Sum and RequestId show
				// on the deposit screen.
				var created = phone.Run("home", "open bcapp://payment/success?Sum=25.00&RequestId=77", "screen");
				var operations = phone.Run("open bcapp://payment/fail", "screen");
				// The expected day and time are read from the server's first operation and
				// formatted with the invariant culture.
				var date = (System.DateTime)phone.StandIn.Server.State.Data["operations"][0]["date"];

				Assert.StartsWith("GUIAndroid.Screens.DepositRequestCreated", created);
				Assert.Contains("TextView #info_text \"Deposit request created: 25.00 \"", created);
				Assert.Contains("TextView #requestTag \"77\"", created);
				Assert.StartsWith("GUIAndroid.Screens.AccountOperations", operations);
				Assert.Contains("TextView #day \"" + date.ToString("dd.MM", System.Globalization.CultureInfo.InvariantCulture) + "\"", operations);
				Assert.Contains("TextView #date \"" + date.ToString("HH:mm", System.Globalization.CultureInfo.InvariantCulture) + "\"", operations);
				Assert.Contains("TextView #operationName \"Card\"", operations);
				Assert.DoesNotContain("error:", created + operations);
			}
		}

		[Fact]
		public async Task AWithdrawalWithTheCardLeftEmptyIsNotSent()
		{
			await using (var phone = await OnThePhone.StartAsync())
			{
				await SignInAsync();
				// Types 10 into field 0 only, so the card field stays empty.
				var form = phone.Run("menu home", "item drawerlistView Withdraw", "item PaymentSystems 0", "type 0 10", "screen");
				// The phone prints "nothing to tap" because the button is disabled.
				var tapped = phone.Run("tap buttonNext");
				var filled = phone.Run("type 1 1234567812345678", "screen");

				Assert.Contains("Button #buttonNext \"Next\" (disabled)", form);
				Assert.Contains("nothing to tap: buttonNext", tapped);
				Assert.DoesNotContain(phone.StandIn.Server.Calls, path => path.Contains(global::Core.DL.BaseSource.API_METHOD_MAKE_WITHDRAW));
				// The newline right after "Next" means the "(disabled)" mark is gone once the card
				// is typed.
				Assert.Contains("Button #buttonNext \"Next\"\n", filled);
			}
		}

		/// <summary>
		/// Types the values into the form's fields in order (the form builder numbers its fields from 0, so they have no
		/// id name the phone's type command could take).
		/// </summary>
		private static void Fill(params string[] values)
		{
			// Waits up to five seconds until the current view holds at least as many EditText
			// fields as values, counting them on the UI thread.
			for (int wait = 0; wait < 50 && UiThread.Invoke(() => Droid.Walk(Droid.CurrentRootView).OfType<Android.Widget.EditText>().Count()) < values.Length; wait++)
			{
				System.Threading.Thread.Sleep(100);
			}
			UiThread.Invoke(() =>
			{
				// Fields are taken in walk order, so fields[i] gets values[i]. If the wait ran out
				// with fewer fields, this indexing throws.
				var fields = Droid.Walk(Droid.CurrentRootView).OfType<Android.Widget.EditText>().ToList();
				for (int i = 0; i < values.Length; i++)
				{
					Droid.Type(fields[i], values[i]);
				}
			});
		}

		/// <summary>
		/// Signs in as the sign-in screen does (the Core's token, then the account info), on the app's UI thread: the
		/// sign-in screen's layout is another job's.
		/// </summary>
		private static async Task SignInAsync()
		{
			// Awaits the task of the async lambda run on the UI thread, so the sign-in has
			// finished before the test continues.
			await UiThread.Invoke(async () =>
			{
				// The token is fetched first, then the account info for the signed-in session.
				await AuthorizationManager.GetTokenTaskAsync(default, "player1", "secret1", "en", 0);
				await AuthorizationManager.GetAccountInfoTaskAsync(default, "en", true);
			});
		}
	}
}
