using System.Threading.Tasks;
using Xunit;

namespace Tests.App
{
	public class TotoTests
	{
		[Fact]
		public async Task ATotoTicketPickedOnTheCouponIsCheckedOutAndShownCompleted()
		{
			await using (var phone = await OnThePhone.StartAsync())
			{
				phone.Run("tap IBtnMenuAuthorize", "type etLogin player1", "type etPassword secret1", "tap bLogin");
				await Until(phone, "#txtUserName \"player1\"");
				phone.Run("tap MyToto", "item lvTotos 0");
				await Until(phone, "\"Sevilla - Valencia\"");

				phone.Run("menu miLogin", "type editText_Amount 10", "tap btnPlaceBet");
				var screen = await Until(phone, "GUIAndroid.Screens.TotoCheckoutCompleted");

				Assert.Contains("#txtAmount \"10", screen);
				Assert.Contains("#bc_bet_name \"Arsenal - Chelsea\"", screen);
				Assert.DoesNotContain("error:", screen);
			}
		}

		/// <summary>
		/// The screen once it shows the text (the app loads on its own time), within a few seconds.
		/// </summary>
		private static async Task<string> Until(OnThePhone phone, string text)
		{
			string screen = phone.Run("screen");
			for (int i = 0; i < 50 && !screen.Contains(text); i++)
			{
				await Task.Delay(200);
				screen = phone.Run("screen");
			}
			return screen;
		}
	}
}
