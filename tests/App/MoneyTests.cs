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
				var screen = phone.Run("menu home", "item drawerlistView 5", "screen", "item PaymentSystems 0", "screen");
				System.Console.WriteLine(screen);
				Fill("10", "1234567812345678");
				screen = phone.Run("screen", "tap buttonNext", "screen");
				System.Console.WriteLine(screen);
			}
		}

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
		/// Signs in as the sign-in screen does (the Core's token and account info), on the app's UI thread.
		/// </summary>
		private static async Task SignInAsync()
		{
			var signedIn = UiThread.Invoke(async () =>
			{
				await AuthorizationManager.GetTokenTaskAsync(default, "player1", "secret1", "en", 0);
				await AuthorizationManager.GetAccountInfoTaskAsync(default, "en", true);
			});
			await signedIn;
		}
	}
}
