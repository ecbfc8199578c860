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
				await SignInAsync();
				var form = phone.Run("menu home", "item drawerlistView 5", "item PaymentSystems 0", "screen");
				Fill("10", "1234567812345678");
				var created = phone.Run("tap buttonNext", "screen");
				var listed = phone.Run("tap btnOk", "back", "menu home", "item drawerlistView 3", "screen");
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

		/// <summary>
		/// Types the values into the form's fields in order (the form builder numbers its fields from 0, so they have no
		/// id name the phone's type command could take).
		/// </summary>
		private static void Fill(params string[] values)
		{
			UiThread.Invoke(() =>
			{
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
			await UiThread.Invoke(async () =>
			{
				await AuthorizationManager.GetTokenTaskAsync(default, "player1", "secret1", "en", 0);
				await AuthorizationManager.GetAccountInfoTaskAsync(default, "en", true);
			});
		}
	}
}
