using System.Threading;
using System.Threading.Tasks;
using Android.StandIn;
using Core.BL.Managers;
using Xunit;

namespace Tests.App
{
	public class SlipTests
	{
		[Fact]
		public async Task ASingleAndAnExpressArePlacedFromTheSlipAndListedInTheCurrentBets()
		{
			await using (var phone = await OnThePhone.StartAsync())
			{
				phone.Run("tap IBtnMenuAuthorize", "type etLogin player1", "type etPassword secret1", "tap bLogin");
				AddToSlip(1001, 10011, 2.1m);
				AddToSlip(1002, 10031, 1.5m);

				var slip = phone.Run("item drawerlistView Cart", "item pager 0", "screen");
				Assert.Contains("#tvName \"Arsenal - Chelsea\"", slip);
				Assert.Contains("#tvName \"Liverpool - Everton\"", slip);
				phone.Run("type twin 5", "tap btnCheckout");
				Assert.Contains("\"Bets placed: 1\"", await CheckedOut(phone));

				phone.Run("tap btnBackToCart", "item pager 1", "type etSum 3", "tap btnCheckout");
				Assert.Contains("\"Bets placed: 1\"", await CheckedOut(phone));

				var bets = phone.Run("tap btnClose", "item drawerlistView Current bets", "screen");
				Assert.StartsWith("GUIAndroid.Screens.CurrentBets", bets);
				Assert.Contains("#txtBetTypes \"Single\"", bets);
				Assert.Contains("#txtBetTypes \"Express\"", bets);
			}
		}

		/// <summary>
		/// Puts a selection into the slip as the line's coefficient screen does (its screens have no layouts yet).
		/// </summary>
		private static void AddToSlip(long id, long pos, decimal k)
		{
			var reply = UiThread.Invoke(() => HybridCartManager.HybridCartAddTaskAsync(CancellationToken.None, id, pos, k, null, 0, "eng")).GetAwaiter().GetResult();
			HybridCartManager.CurrentCart = reply.Reply;
		}

		/// <summary>
		/// The screen once the checkout service has reported (it works on its own thread).
		/// </summary>
		private static async Task<string> CheckedOut(OnThePhone phone)
		{
			string screen = "";
			for (int i = 0; i < 50 && !screen.StartsWith("GUIAndroid.Screens.CommonCartCheckoutCompleted"); i++)
			{
				await Task.Delay(100);
				screen = phone.Run("screen");
			}
			return screen;
		}
	}
}
