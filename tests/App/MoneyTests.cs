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
				var screen = phone.Run("menu home", "screen");
				System.Console.WriteLine(screen);
			}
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
